/*
 * Push kinds as bit flags: PUSH_CITY 2, PUSH_GIFT 4, PUSH_MY_WAR 8, PUSH_RALLY_WAR 16. PUSH_ALL is
 * 0 and sets no bit.
 */
using System;

[Flags]
public enum PUSH_NOTI_TYPE
{
	PUSH_ALL = 0,
	PUSH_CITY = (1 << 1),
	PUSH_GIFT = (1 <<2),
	PUSH_MY_WAR = (1 << 3),
	PUSH_RALLY_WAR = (1 <<4),
};
