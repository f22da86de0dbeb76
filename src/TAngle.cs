/*
 * Represents a direction as the slope y/x with a positive x, and orders such slopes exactly by
 * integer cross-multiplication instead of division. Equality, hashing and all six comparison
 * operators go through CompareTo, so (1,2) and (2,4) count as the same angle; TAngleRange just
 * pairs two of them.
 */
using System;
using System.Diagnostics;

struct TAngle : IComparable<TAngle>
{

    internal int x;       // > 0
    internal int y;       // Lahko je tudi negativen

    internal TAngle(int x_, int y_)
    {
        Trace.Assert(x_ > 0);
        x = x_;
        y = y_;
    }

    #region IComparable<TAngle> Members

    public int CompareTo(TAngle a)
    {
        // Sign of y/x minus a.y/a.x, exact because both x are positive; e.g. (1,2) against (2,3)
        // gives 2*2 - 3*1 = 1 > 0, since 2 > 1.5.
        return y * a.x - a.y * x;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        if (!typeof(TAngle).IsInstanceOfType(obj)) return false;
        return CompareTo((TAngle)obj) == 0;
    }

    public override int GetHashCode()
    {
        // Reduced to lowest terms first, so equal angles such as (1,2) and (2,4) hash alike.
        int gcd = x, rest = Math.Abs(y);
        while (rest != 0)
        {
            int t = gcd % rest;
            gcd = rest;
            rest = t;
        }
        if (gcd == 0) gcd = 1;    // (0,0), a default TAngle
        int xr = x / gcd, yr = y / gcd;
        // Zigzag maps the signed yr onto non-negative values, then the pairing mixes it with xr;
        // (1,2) and (2,4) both reduce to xr 1, yr 2, zigzag 4, giving (4+1)*(4+1+1)+1 = 31.
        int yZigZag = yr < 0 ? 2 * -yr + 1 : 2 * yr;
        return (yZigZag + xr) * (yZigZag + xr + 1) + xr;
    }
    
    public static bool operator <(TAngle a, TAngle b)
    {
        return a.CompareTo(b) < 0;            
    }

    public static bool operator >(TAngle a, TAngle b)
    {
        return a.CompareTo(b) > 0;
    }

    public static bool operator <=(TAngle a, TAngle b)
    {
        return a.CompareTo(b) <= 0;
    }

    public static bool operator >=(TAngle a, TAngle b)
    {
        return a.CompareTo(b) >= 0;
    }

    public static bool operator ==(TAngle a, TAngle b)
    {
        return a.CompareTo(b) == 0;
    }

    public static bool operator !=(TAngle a, TAngle b)
    {
        return a.CompareTo(b) != 0;
    }

    #endregion
};

struct TAngleRange
{

    internal TAngle from, to;

    internal TAngleRange(TAngle from_, TAngle to_)
    {
        from = from_;
        to = to_;
    }

};
