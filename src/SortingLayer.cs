/*
 * Three sort bands, Back, Defaut and Front, valued 0, 1 and 2.
 */
namespace Landetor
{
    public enum SortingLayer
    {
        Back,
        Defaut,
        Front
    }
}
