/*
 * Per-category action summary. The constructor's bool is never read; calling it yields an empty
 * m_action_list, which default(ActionCateoryStatus) leaves null.
 */
using System.Collections.Generic;

public struct ActionCateoryStatus {
   public int m_cateory; 
   public int m_action_num;
   public int m_action_status;
   public List<ActionDetail> m_action_list;

   public ActionCateoryStatus(bool reset = true)
   {
        m_cateory = 0;
        m_action_num = 0;
        m_action_status = 0;
        m_action_list = new List<ActionDetail>();
   }
}
