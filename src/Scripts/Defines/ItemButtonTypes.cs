/*
 * Lists item tabs, with NONE at -1 below SHOP at 0 and MY_ITEM at 1.
 */
namespace ItemButton
{
  public enum TAB_TYPE
  {
    NONE = -1,
    SHOP = 0,
    MY_ITEM = 1,
  }
}
