// Sorting layers of the free map's objects, from the back to the front
public enum SortingLayerEnum
{
    /// <summary>
    /// Numbered from 1 upward without gaps, up to free_bubble's 5.
    /// </summary>
    free_bg = 1,
    free_bot = 2,
    free_expand = 3,
    free_selected = 4,
    free_bubble = 5,
}
