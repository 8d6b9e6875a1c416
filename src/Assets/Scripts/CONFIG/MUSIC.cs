/// <summary>
/// Names the music add modes; LINER, value 0, is the only member.
/// </summary>
public enum MUSIC_ADD_TYPE
{
	LINER = 0,
}
