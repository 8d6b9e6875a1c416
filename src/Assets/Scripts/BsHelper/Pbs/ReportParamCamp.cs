/*
 * Camp report contents: a dragon and a knight, each with its own presence flag, and the troop
 * sizes.
 */
using System.Collections.Generic;


public struct ReportParamCamp
{
    public bool m_has_dragon;
    public bool m_has_knight;
    public ReportDragon m_dragon;
    public ReportKnight m_knight;
    public List<TroopSize> m_troop;
}
