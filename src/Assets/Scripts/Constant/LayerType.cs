/// <summary>
/// Three layers with explicit values 0 to 2, ordered from outside to inside.
/// </summary>
public enum LayerType
{
	Outside = 0,
	Middle = 1,
	Inside = 2,
}
