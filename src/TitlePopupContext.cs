/*
 * Declares a popup input context that keeps PopupContext's behavior unchanged.
 */
namespace Landetor
{
  public class TitlePopupContext : PopupContext
  {
  }
} // Landetor
