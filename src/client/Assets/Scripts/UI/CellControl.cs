/*
 * Base component for list cells: every hook is an empty virtual for subclasses to override, and
 * CanReuse returns true, so cells count as reusable unless a subclass says otherwise.
 */
using UnityEngine;

public class CellControl : MonoBehaviour 
{
	public CellControl()
    {
	}
    /// <summary>
    /// 初始化cell组件
    /// </summary>
	public virtual void Init()
    {
		
	}
    /// <summary>
    /// 当被动态的挂载到ListView下时调用该函数，用来进行地图块处理
    /// </summary>
	public virtual void SetMapBlock(bool force = false)
    {
	} 	
    /// <summary>
    /// 解除挂载时将调用该函数，清理地图块
    /// </summary>
	public virtual void ClearMapBlock()
    {
	}

    public virtual void SetSelected()
    {

    }

    public virtual void SetUnSelect()
    {

    }

    public virtual bool CanReuse()
    {
        return true;
    }
}
