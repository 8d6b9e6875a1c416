// The message board's data
public class MessageBoard
{
    // the change of kingdom a message announces
    public struct KingdomChangedData
    {
    }
}
