/// <summary>
/// A double-precision 2D point with a copying Clone and division of both coordinates by a scalar.
/// </summary>
public class Vector2D
{
    public double x;
    public double y;

    public Vector2D Clone()
    {
        return new Vector2D() { x = x, y = y };
    }

    public static Vector2D operator /(Vector2D v, double d)
    {
        return new Vector2D() { x = v.x / d, y = v.y / d };
    }
}
