// States of a knight (KnightDetail.m_status), as KNIGHT_STATUS
public enum KT_STATUS
{
    /// <summary>
    /// Numbers come from KNIGHT_STATUS, so these follow any change made there.
    /// </summary>
    KT_OUT = KNIGHT_STATUS.MARCHING,
    KT_POSITIONED = KNIGHT_STATUS.ASSIGNED,
}

// Pages of the knight detail window
public enum KTDetailState
{
    KNIGHT_DETAIL_PAGE = 0,
}
