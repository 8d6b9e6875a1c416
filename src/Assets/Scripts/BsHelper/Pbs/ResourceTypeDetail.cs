/*
 * Combines one ResourceItemBrief with the Item list for that resource type.
 */
using System.Collections.Generic;


public struct ResourceTypeDetail
{
    public ResourceItemBrief m_brief;
    public List<Item> m_item_list;
}
