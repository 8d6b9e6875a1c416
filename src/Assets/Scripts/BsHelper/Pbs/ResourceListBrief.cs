/*
 * Wraps a list of ResourceItemBrief entries. The list is null in a default instance.
 */
using System.Collections.Generic;


public struct ResourceListBrief
{
    public List<ResourceItemBrief> m_resource_list;
}
