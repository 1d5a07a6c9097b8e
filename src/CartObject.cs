/// <summary>
/// A PatrolCarObject subtype that adds no members of its own.
/// </summary>
public class CartObject : PatrolCarObject
{
}
