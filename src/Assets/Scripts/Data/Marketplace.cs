/*
 * Marketplace limits: transport cap, tax rate, capacity, queue count and load percent.
 */
using UnityEngine;

public struct MarketplaceBrief
{
    public int m_transport_limit;
    public float m_cur_tax_rate;
    public int m_request_capacity;
    public int m_transport_queue_num;
    public float m_troop_load_percent;
};
