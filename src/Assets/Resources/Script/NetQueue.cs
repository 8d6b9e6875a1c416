/*
 * Queues network requests so only one is in flight at a time. GetRequest takes the oldest request
 * and marks one as pending, and SetCanRequest clears that mark. CanRequest is true only when
 * nothing is pending and the queue is non-empty. The Clear methods remove requests and return them
 * to the caller.
 */
using System.Collections.Generic;

public class NetQueue
{
	/// <summary>
	/// Set by GetRequest, and cleared by SetCanRequest or Uninit.
	/// </summary>
	private bool m_has_request;

	private BetterList<NetParam> m_request_list = new BetterList<NetParam>();

	public NetQueue()
	{
	}

	public void RemoveTypeOfRequest(int type)
	{
		for (int i = 0; i < this.m_request_list.size; i++)
		{
			if (this.m_request_list[i].m_request_type == type)
			{
				this.m_request_list.RemoveAt(i);
				i--;
			}
		}
	}

	public bool AddRequest(NetParam param)
	{
		// A request marked as abandonable is dropped when anything is queued or in flight; other
		// requests always queue.
		if (this.m_request_list.size > 0 || this.m_has_request)
		{
			if (param.m_can_abandon)
			{
				return false;
			}
		}
		this.m_request_list.Add(param);
		return true;
	}

	/// <summary>
	/// Call only after CanRequest returns true; the list must not be empty.
	/// </summary>
	public NetParam GetRequest()
	{
		this.m_has_request = true;
		NetParam result = this.m_request_list[0];
		this.m_request_list.RemoveAt(0);
		return result;
	}

	public bool CanRequest()
	{
		return !this.m_has_request && this.m_request_list.size > 0;
	}

	public List<NetParam> Uninit()
	{
		List<NetParam> result = this.ClearAllRequest();
		this.m_has_request = false;
		return result;
	}

	public List<NetParam> ClearAllRequest()
	{
		List<NetParam> list = new List<NetParam>();
		for (int i = 0; i < this.m_request_list.size; i++)
		{
			list.Add(this.m_request_list[i]);
		}
		this.m_request_list.Clear();
		return list;
	}

	public List<NetParam> ClearAbandonRequestByCommand(string command)
	{
		List<NetParam> list = new List<NetParam>();
		// The index advances only when nothing was removed, so the element that shifts into slot i
		// is still checked.
		for (int i = 0; i < this.m_request_list.size; )
		{
			if (this.m_request_list[i].m_command == command)
			{
				list.Add(this.m_request_list[i]);
				this.m_request_list.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
		return list;
	}

	public List<NetParam> ClearCanAbandonRequest()
	{
		List<NetParam> list = new List<NetParam>();
		for (int i = 0; i < this.m_request_list.size; )
		{
			if (this.m_request_list[i].m_can_abandon)
			{
				list.Add(this.m_request_list[i]);
				this.m_request_list.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
		return list;
	}

	public BetterList<NetParam> GetAllRequest()
	{
		// Returns the live list, so any change the caller makes alters the queue.
		return this.m_request_list;
	}

	public void SetCanRequest()
	{
		this.m_has_request = false;
	}

	public int RequestNum()
	{
		return this.m_request_list.size;
	}
}
