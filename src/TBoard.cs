/*
 * Holds a rectangular map of tiles plus the robot's starting cell, facing and sight range, and
 * converts it to and from a text format. Load reads a header line "w h vis" followed by h rows of
 * exactly w characters, mapping several accepted characters onto each tile kind and taking one
 * arrow character as the start. Save writes one canonical character per tile. Clone gives a copy
 * whose tile grid can be edited independently.
 */
using System;
using System.IO;
using System.Diagnostics;

class TBoard
{
    internal int w, h;              // sirina in visina plosce
    internal int xStart, yStart;    // pozicija startne ploscice, kjer prvotno stoji robot (ali pa -1 tam, kjer ni bila definirana)
    internal int vis;               // domet vida robota
    internal TDir dirStart;         // smer, v katero je robot obrnjen na startni ploscici
    internal TTile[,] tiles;

    /// <summary>
    /// Anything outside the w by h grid reads as Clear, so callers may probe past the border; note
    /// that the array is indexed [y, x].
    /// </summary>
    internal TTile GetTile(int x, int y)
    {
        if (0 <= x && x < w && 0 <= y && y < h)
            return tiles[y, x];
        else return TTile.Clear;
    }

    /// <summary>
    /// Unit steps indexed by the integer value of a TDir: index 0 is +x, 1 is -y, 2 is -x, 3 is +y;
    /// turning adds to this index modulo 4.
    /// </summary>
    internal static readonly int[] DX = { 1, 0, -1, 0 };
    internal static readonly int[] DY = { 0, -1, 0, +1 };

    internal TBoard Clone()
    {
        TBoard b = (TBoard)MemberwiseClone();
        b.tiles = new TTile[h, w];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                b.tiles[y, x] = tiles[y, x];
        return b;
    }

    internal TBoard(int w_, int h_, int vis_)
    {
        w = w_; h = h_; vis = vis_;
        xStart = yStart = -1;
        dirStart = TDir.Right;
        tiles = new TTile[h, w];
    }

    internal void Load(StreamReader f)
    {
        string s = f.ReadLine().Trim();
        string[] ss = s.Split(' ');

        w = int.Parse(ss[0]);
        h = int.Parse(ss[1]);
        vis = int.Parse(ss[2]);

        xStart = yStart = -1;
        dirStart = TDir.Right;
        tiles = new TTile[h, w];
        for (int y = 0; y < h; y++)
        {
            s = f.ReadLine().Trim();
            Trace.Assert(s.Length == w);
            for (int x = 0; x < w; x++)
            {
                char c = s[x];
                TTile t = TTile.Clear;
                if (c == '.') t = TTile.Clear;
                else if (c == 'X' || c == 'x' || c == ':') t = TTile.Exit;
                else if (c == 'B' || c == 'O' || c == 'b') t = TTile.Block;
                else if (c == 'z' || c == 'Z')
                {
                    // Z characters are accepted only on the outermost row or column.
                    Trace.Assert((x == 0 || y == 0 || x == w - 1) || y == h - 1);
                    t = TTile.Wall;
                }
                else if (c == 'w' || c == 'W' || c == '#') t = TTile.Wall;
                else if (c == '^' || c == 'v' || c == '<' || c == '>' )
                {
                    t = TTile.Clear;
                    // At most one start arrow per map; its cell itself is stored as Clear.
                    Trace.Assert(xStart < 0 && yStart < 0);
                    xStart = x; yStart = y;
                    dirStart = c == '^' ? TDir.Up : (c == 'v' ? TDir.Down : (c == '<' ? TDir.Left : TDir.Right));
                }
                else Trace.Assert(false, string.Format("Invalid char: '{0}' at x = {1}, y = {2}", c, x, y));
                tiles[y, x] = t;
            }
        }
    }

    internal TBoard(StreamReader f)
    {
        Load(f);
    }

    internal TBoard(string fileName)
    {
        StreamReader f = new StreamReader(fileName);
        try
        {
            Load(f);
        }
        finally
        {
            f.Close();
        }
    }

    internal void Save(StreamWriter f)
    {
        f.WriteLine(w.ToString() + " " + h.ToString() + " " + vis.ToString());
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                char c = '.';
                TTile t = GetTile(x, y);
                if (t == TTile.Clear) c = '.';
                else if (t == TTile.Block || t == TTile.BlockExit) c = 'B';
                else if (t == TTile.Wall) c = (x == 0 || y == 0 || x == w - 1 || y == h - 1) ? 'Z' : '#';
                else if (t == TTile.Exit) c = 'x';
                else Trace.Assert(false);
                // The start arrow replaces the tile character, matching Load storing that cell as
                // Clear.
                if (x == xStart && y == yStart)
                {
                    if (dirStart == TDir.Left) c = '<';
                    if (dirStart == TDir.Right) c = '>';
                    if (dirStart == TDir.Up) c = '^';
                    if (dirStart == TDir.Down) c = 'v';
                }
                f.Write(c);
            }
            f.WriteLine();
        }
    }

    internal void Save(string fileName)
    {
        StreamWriter f = new StreamWriter(fileName, false);
        Save(f);
        f.Close();
    }

};
