/// <summary>
/// Four named axes X, Y, Z and W, numbered 0 to 3 in declaration order.
/// </summary>
public enum Axis
{
    X,
    Y,
    Z,
    W
}
