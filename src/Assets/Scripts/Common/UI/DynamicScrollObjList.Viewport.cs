/*
 * Lays out the rows of a DynamicScrollObjList one index at a time along the scroll axis and
 * decides, for each, whether it overlaps the camera's extended view. SetItemListByCameraPos calls
 * the vertical or horizontal variant for indexes from 0 upward and passes the running edge of the
 * laid-out content by ref. Each call measures the row (creating it on first use), records its
 * position, updates m_lower_boundary, then shows or recycles the row. It returns true once the row
 * lies wholly past the far edge, so the loop can stop. Row sizes and alignment backgrounds are
 * cached in lists indexed like the rows.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 动态列表：按相机可视区域创建和回收列表项
/// </summary>
public partial class DynamicScrollObjList
{
    /// <summary>
    /// 竖直列表：排第idx项，在可视区域[lower_boundary, upper_boundary]内的项显示，其余回收
    /// last_item_lower_boundary 为上一行的下边界，last_pos 为上一项的位置
    /// 返回true表示此项已在可视区域之下，后面的项不用再排
    /// </summary>
    private bool SetItemValueInCameraViewportVertical(int idx, ref float last_item_lower_boundary, ref Vector3 last_pos, float upper_boundary, float lower_boundary)
    {
        Bounds cur_bounds = GetItemBounds(idx);
        Vector3 target_pos;
        if (idx == 0)
        {
            // The first row's top edge goes at the start boundary; subtracting center.y corrects
            // for widgets whose bounds are not centred on the pivot. Example: a row 80 high with
            // centre 0 at boundary 0 gets y = -40.
            target_pos = new Vector3(0, last_item_lower_boundary - cur_bounds.size.y / 2 - cur_bounds.center.y, 0);
            last_item_lower_boundary -= cur_bounds.size.y;
        }
        else
        {
            float delta = GetUpDownDelta(idx);
            Bounds last_bounds = m_item_bounds_list[idx - 1];
            // With m_column_num 3, indexes 1 and 2 join row 0 to the right of their neighbour, and
            // index 3 starts a new line at x 0 below the previous line's lower edge, plus the gap
            // from GetUpDownDelta.
            bool same_line = idx % m_column_num != 0;
            float x = same_line ? last_pos.x + (last_bounds.size.x / 2 + cur_bounds.size.x / 2) : 0;
            float y = same_line ? last_pos.y : last_item_lower_boundary - (cur_bounds.size.y / 2 + cur_bounds.center.y + delta);
            if (!same_line)
            {
                // Only a new line moves the edge down, by the height of its first cell; later
                // cells in the line do not move it.
                last_item_lower_boundary -= cur_bounds.size.y + delta;
            }
            target_pos = new Vector3(x, y, 0);
        }
        last_pos = target_pos;
        SetItemPos(idx, target_pos);

        // m_lower_boundary keeps the lowest edge reached, the bottom of the content laid out so
        // far.
        if (last_item_lower_boundary < m_lower_boundary)
        {
            m_lower_boundary = last_item_lower_boundary;
        }

        float item_upper = target_pos.y + cur_bounds.center.y + cur_bounds.size.y / 2;
        float item_lower = item_upper - cur_bounds.size.y;
        // A row is shown when it overlaps [lower_boundary, upper_boundary] even partly.
        if (item_lower <= upper_boundary && item_upper >= lower_boundary)
        {
            ShowItem(idx, target_pos);
        }
        else
        {
            ReCycleItem(idx);
        }
        // True once the row's top is below the window, so no later row can be visible.
        return item_upper < lower_boundary;
    }

    /// <summary>
    /// 水平列表：同竖直列表，从左往右排
    /// </summary>
    private bool SetItemValueInCameraViewportHorizontal(int idx, ref float last_item_lower_boundary, ref Vector3 last_pos, float upper_boundary, float lower_boundary)
    {
        Bounds cur_bounds = GetItemBounds(idx);
        Vector3 target_pos;
        if (idx == 0)
        {
            // Horizontally the running value is the right edge of the content and grows with x;
            // upper_boundary is the window's left edge and lower_boundary its right edge.
            target_pos = new Vector3(last_item_lower_boundary + cur_bounds.size.x / 2 - cur_bounds.center.x, 0, 0);
        }
        else
        {
            Bounds last_bounds = m_item_bounds_list[idx - 1];
            target_pos = new Vector3(last_pos.x + (last_bounds.size.x / 2 + cur_bounds.size.x / 2), last_pos.y, 0);
        }
        // Unlike the vertical variant, every item moves the edge: one item per column, with no
        // wrapping.
        last_item_lower_boundary += cur_bounds.size.x;
        last_pos = target_pos;
        SetItemPos(idx, target_pos);

        if (last_item_lower_boundary > m_lower_boundary)
        {
            m_lower_boundary = last_item_lower_boundary;
        }

        float item_left = target_pos.x + cur_bounds.center.x - cur_bounds.size.x / 2;
        float item_right = item_left + cur_bounds.size.x;
        if (item_right >= upper_boundary && item_left <= lower_boundary)
        {
            ShowItem(idx, target_pos);
        }
        else
        {
            ReCycleItem(idx);
        }
        // True once the item starts to the right of the window.
        return item_left > lower_boundary;
    }

    // 第idx项的大小，第一次排时创建此项来计算
    private Bounds GetItemBounds(int idx)
    {
        // Each row is measured once. The list only grows by appending, so indexes must first be
        // requested in order from 0.
        if (m_item_bounds_list.Count > idx)
        {
            return m_item_bounds_list[idx];
        }
        Transform child_tran = InitItem(idx);
        // Measuring creates and fills the row through InitItem, so the size reflects its content.
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(child_tran);
        m_item_bounds_list.Add(bounds);
        Transform name_trans = UIAlignInfo.GetUIAlignInfoBG(child_tran);
        if (m_name_trans_list.Count > idx)
        {
            m_name_trans_list[idx] = name_trans;
        }
        else
        {
            m_name_trans_list.Add(name_trans);
        }
        return bounds;
    }

    // 上下两项之间按UI对齐信息的间距
    private float GetUpDownDelta(int idx)
    {
        // Returns 0 when no background was recorded; otherwise the gap comes from the
        // upper-current name pair in UIAlignInfo's table, and a missing pair also gives 0.
        if (m_name_trans_list.Count <= idx)
        {
            return 0f;
        }
        string upper_name = UIToolsUtil.GetUIName(m_name_trans_list[idx - 1]);
        string cur_name = UIToolsUtil.GetUIName(m_name_trans_list[idx]);
        Dictionary<string, float> up_down_info = UIAlignInfo.GetUpDownInfo();
        float delta = 0f;
        up_down_info.TryGetValue(upper_name + "-" + cur_name, out delta);
        return delta;
    }

    private void SetItemPos(int idx, Vector3 pos)
    {
        // Only an existing index or the next one is stored; a position further ahead is dropped.
        if (m_item_pos_list.Count > idx)
        {
            m_item_pos_list[idx] = pos;
        }
        else if (m_item_pos_list.Count == idx)
        {
            m_item_pos_list.Add(pos);
        }
    }

    private void ShowItem(int idx, Vector3 pos)
    {
        Transform item_tran = InitItem(idx);
        if (item_tran == null)
        {
            return;
        }
        // a row its view hid (m_ui_container[trans].active = false: an event not served) stays hidden
        item_tran.localPosition = pos;
        SetAllDragContents(item_tran);
        // m_first_idx ends up as the lowest index shown; SetItemListByMaxIdx keeps the cached
        // sizes before it.
        if (idx < m_first_idx)
        {
            m_first_idx = idx;
        }
    }
}
