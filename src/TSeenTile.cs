/*
 * One visible cell relative to the robot, with the one-line text form "rows column symbol" (e.g.
 * "2 -1 #") and an ordering by direction, then nearness.
 */
using System;

class TSeenTile : IComparable<TSeenTile>
{

    internal int rowsAhead, column;
    internal TClientTile what;  // Kaj je

    internal TSeenTile(int rowsAhead_, int column_, TClientTile what_)
    {
        rowsAhead = rowsAhead_;
        column = column_;
        what = what_;
    }

    internal string ToStrForComm()
    {
        string s = "?";
        if (what == TClientTile.Clear) s = ".";
        else if (what == TClientTile.Exit) s = "x";
        else if (what == TClientTile.BlockOrWall) s = "#";
        else if (what == TClientTile.OuterWall) s = "Z";
        return string.Format("{0} {1} {2}", rowsAhead, column, s);
    }

    internal TAngle Angle
    {
        // rowsAhead must be positive, as TAngle asserts.
        get { return new TAngle(rowsAhead, column); }
    }

    internal int Dist2
    {
        get { return rowsAhead * rowsAhead + column * column; }
    }

    #region IComparable<TSeenTile> Members

    public int CompareTo(TSeenTile t)
    {            
        // The slope column/rowsAhead decides first; equal slopes put the smaller squared distance
        // first.
        int x = Angle.CompareTo(t.Angle);
        if (x == 0) x = Dist2 - t.Dist2;
        return x;
    }

    #endregion
}
