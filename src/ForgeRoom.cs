/*
 * A crafting room with no behaviour beyond CraftingRoom's.
 */
namespace Landetor
{
    public class ForgeRoom : CraftingRoom
    {

    }
}
