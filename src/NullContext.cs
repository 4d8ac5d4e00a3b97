/*
 * Declares an input context that adds nothing to InputContext.
 */
namespace Landetor
{
  public class NullContext : InputContext
  {
  }
} // Landetor
