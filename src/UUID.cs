/// <summary>
/// Returns a new random GUID as a hyphenated 36-character string.
/// </summary>
public class UUID
{
    public static string M_Create_UUID()
    {
        return System.Guid.NewGuid().ToString();
    }
}
