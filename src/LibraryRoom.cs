/*
 * A room that adds nothing to the base Room behaviour.
 */
namespace Landetor
{
    public class LibraryRoom : Room
    {

    }
}
