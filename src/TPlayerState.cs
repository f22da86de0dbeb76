/*
 * Tracks one robot on a board: its position, facing, whether it carries a block, move counters,
 * and its own copy of the terrain, which picking up and dropping blocks change without touching
 * the TBoard it was built from. Terrain arrays are padded by vis cells on each side so every cell
 * within sight of a robot on the board has a slot. ApplyMove checks and applies one move through
 * ApplyMove_, which on success recomputes the view with InitSeenNow; that method uses
 * UpdateCoveredRanges to track which slopes are hidden behind obstacles and fills seenNow with
 * what is visible now.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

// Stanje robota in to, kar robot vidi v nekem trenutku.
class TPlayerState
{

    // Parametri: sirina, visina in domet vida
    internal int w, h, vis;
    internal int ww, hh;    // sirina in visina polj, razsirjenih za domet vida

    // Stanje terena
    protected TSeen[,] m_seen;      // Kdaj je robot posamezno polje videl.
    protected TVisTile[,] m_tiles;
    internal List<TSeenTile> seenNow;       // Tisto, kar robot vidi v tem trenutku.

    internal bool HasArrays()
    {
        // True if any of the three is still allocated; after ClrArrays the tile accessors,
        // ApplyMove_ and InitSeenNow cannot be used, while Clone copes with the nulls.
        return m_seen != null || m_tiles != null || seenNow != null;
    }

    internal void ClrArrays()
    {
        m_seen = null;
        m_tiles = null;
        seenNow = null;
    }

    // Stanje robota
    internal int xp, yp;        // Pozicija robota
    internal TDir dir;          // smer robota - ena od stirih smeri
    internal bool carries;      // Ali robot nosi kocko ali ne.
    // Nazadnje opravljen premik
    internal TMove lastMove;
    internal TMoveResult lastMoveResult;
    internal string lastErrDesc;
    // Statistika
    internal int nWalkNB, nWalkB;   // Koliko premikov naprej (ko ne nosi, ko nosi kocko)
    internal int nTurnNB, nTurnB;   // Koliko obratov (ko ne nosi, ko nosi kocko)
    internal int nTryPickup;        // Koliko poskusov pobiranja zidu
    internal int nPickup, nDrop;    // Koliko pobranih in odlozenih kock

    /// <summary>
    /// The words produced here are the same ones StrToMoveForComm accepts, so a move survives a
    /// round trip through text.
    /// </summary>
    private static string MoveToStr(TMove move)
    {
        if (move == TMove.Drop) return "spusti";
        if (move == TMove.Forward) return "naprej";
        if (move == TMove.PickUp) return "poberi";
        if (move == TMove.TurnLeft) return "levo";
        if (move == TMove.TurnRight) return "desno";
        if (move == TMove.UTurn) return "uturn";
        Trace.Assert(false);
        return "????";
    }

    internal static TMove StrToMoveForComm(string s)
    {
        // Matching is case-insensitive; an unknown word trips the assertion and yields
        // TMove.Nothing.
        s = s.ToLower();
        if (s == "spusti") return TMove.Drop;
        if (s == "naprej") return TMove.Forward;
        if (s == "levo") return TMove.TurnLeft;
        if (s == "desno") return TMove.TurnRight;
        if (s == "poberi") return TMove.PickUp;
        if (s == "uturn") return TMove.UTurn;
        Trace.Assert(false);
        return TMove.Nothing;
    }

    private static string DirToStr(TDir dir)
    {
        if (dir == TDir.Up) return "gor";
        if (dir == TDir.Down) return "dol";
        if (dir == TDir.Left) return "levo";
        if (dir == TDir.Right) return "desno";
        Trace.Assert(false);
        return "????";
    }

    // Niz, ki predstavlja stanje na listboxu
    internal string GetListBoxString()
    {
        // E.g. after a forward step to (3, 4) facing up this gives "naprej -> (3, 4) gor"; before
        // any move the arrow part is left out.
        string s = "";
        if (lastMove != TMove.Nothing) 
            s = MoveToStr(lastMove) + " -> ";
        s += string.Format("({0}, {1}) {2}", xp, yp, DirToStr(dir));
        if (lastMoveResult == TMoveResult.Error) s += "  !!! " + lastErrDesc;
        else if (lastMoveResult == TMoveResult.Won) s += "  Zmaga: " + lastErrDesc;            
        return s;
    }

    internal TPlayerState(TBoard board, int xp_, int yp_, TDir dir_)
    {
        w = board.w; h = board.h; vis = board.vis; ww = w + 2 * vis; hh = h + 2 * vis;
        xp = xp_; yp = yp_; dir = dir_;
        // Either coordinate being negative means no start cell, as TBoard uses -1 for an undefined
        // start.
        if (xp < 0 || yp < 0)
        {
            // Lega ni bila izbrana, generiramo nakljucno.
            List<int> freeCells = new List<int>();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    if (board.GetTile(x, y) == TTile.Clear) freeCells.Add(x + y * w);
            if (freeCells.Count > 0)
            {
                Random rnd = new Random();
                // Cells are encoded as x + y*w; with w = 5, z = 12 decodes to x = 2, y = 2. If the
                // board has no Clear cell the negative position is kept.
                int z = freeCells[rnd.Next() % freeCells.Count];
                xp = z % w;
                yp = z / w;
            }
        }
        carries = false;
        lastMove = TMove.Nothing;
        lastMoveResult = TMoveResult.Ok;
        lastErrDesc = "";
        nWalkB = nWalkNB = 0; nTurnNB = nTurnB = 0; nTryPickup = 0; nPickup = 0; nDrop = 0;
        // The arrays are hh by ww, so a coordinate c in [-vis, w+vis) lives at index c+vis.
        m_seen = new TSeen[hh, ww];
        m_tiles = new TVisTile[hh, ww];
        // Inicializiramo polja: kaj je robotu zaenkrat znano
        for (int dy = -vis; dy < h + vis; dy++)
            for (int dx = -vis; dx < w + vis; dx++)
            {
                SetSeen(dx, dy, TSeen.Never);
                // Cells beyond the board come back Clear from TBoard.GetTile. Blocks and walls
                // start as the BW variants and edge walls as OuterWall; pickups and drops later
                // rewrite these entries.
                TTile t = board.GetTile(dx, dy);
                TVisTile vt = TVisTile.Clear;
                if (t == TTile.Clear) vt = TVisTile.Clear;
                else if (t == TTile.Exit) vt = TVisTile.Exit;
                else if (t == TTile.BlockExit) vt = TVisTile.BlockExit;
                else if (t == TTile.Block) vt = TVisTile.BlockBW;
                else if (t == TTile.Wall) vt = (dx == 0 || dy == 0 || dx == w - 1 || dy == h - 1) ? TVisTile.OuterWall : TVisTile.WallBW;
                else Trace.Assert(false);
                SetTile(dx, dy, vt);
            }
        InitSeenNow();
    }

    internal void ApplyMove(TMove move, out TMoveResult mr, out string errDesc)
    {
        // The outcome is stored for GetListBoxString even when the move failed.
        ApplyMove_(move, out mr, out errDesc);
        lastMove = move;
        lastMoveResult = mr;
        lastErrDesc = errDesc;
    }

    /// <summary>
    /// The Error branches of the four known moves return before changing position, direction,
    /// cargo, counters or tiles and before InitSeenNow, so a failed move leaves the state as it
    /// was.
    /// </summary>
    protected void ApplyMove_(TMove move, out TMoveResult mr, out string errDesc)
    {
        int xN, yN;
        TVisTile t2;

        if (move == TMove.Forward)
        {
            // Izracunaj, kam bi robot prisel in ali je premik veljaven.
            xN = xp + TBoard.DX[(int)dir];
            yN = yp + TBoard.DY[(int)dir];
            t2 = GetTile(xN, yN);
            // Stepping onto an exit wins and still moves the robot; anything other than Clear or
            // Exit in front, a block included, is a collision.
            if (t2 == TVisTile.Exit)
            {
                mr = TMoveResult.Won;
                errDesc = "Robot je dosegel izhod.";
            }
            else if (t2 == TVisTile.Clear)
            {
                mr = TMoveResult.Ok;
                errDesc = "OK";
            }
            else
            {
                mr = TMoveResult.Error;
                errDesc = "Robot se je zaletel.";
                return;
            }
            xp = xN; yp = yN;
            if (carries) nWalkB++; else nWalkNB++;
        }
        else if (move == TMove.TurnLeft || move == TMove.TurnRight || move == TMove.UTurn)
        {
            t2 = GetTile(xp, yp);
            // A turn made while standing on an exit also reports Won.
            if (t2 == TVisTile.Exit)
            {
                mr = TMoveResult.Won;
                errDesc = "Robot je dosegel izhod.";                    
            }
            else
            {
                mr = TMoveResult.Ok;
                errDesc = "OK";
            }
            if (carries) nTurnB++; else nTurnNB++;
            // TurnLeft adds 1, UTurn 2 and TurnRight 3 to the direction index modulo 4; e.g. index
            // 3 turned left becomes 0.
            dir = (TDir)((((int)dir + ((move == TMove.TurnLeft) ? 1 : ((move == TMove.UTurn)?2:3))) % 4));
        }
        else if (move == TMove.PickUp)
        {
            // Izracunaj polje pred robotom.
            xN = xp + TBoard.DX[(int)dir];
            yN = yp + TBoard.DY[(int)dir];
            t2 = GetTile(xN, yN);
            // The empty-cell check comes before the carrying check, so a loaded robot facing empty
            // ground gets the empty-field error.
            if (t2 == TVisTile.Clear || t2 == TVisTile.Exit)
            {
                mr = TMoveResult.Error;
                errDesc = "Robot je poskušal pobrati prazno polje.";
                return;
            }
            else if (carries)
            {
                mr = TMoveResult.Error;
                errDesc = "Robot je poskušal pobrati še nekaj, pa že nosi eno kocko.";
                return;
            }
            else
            {
                mr = TMoveResult.Ok;
                errDesc = "OK";
                // Trying to lift a wall succeeds as a move but only counts an attempt and marks
                // the tile as Wall; carries stays false.
                if (t2 == TVisTile.Wall || t2 == TVisTile.WallBW || t2 == TVisTile.OuterWall)
                {
                    // Zidu ni mogoce pobrati; robot si zapomni, da je tu zid.
                    nTryPickup++;
                    SetTile(xN, yN, TVisTile.Wall);
                }
                else if (t2 == TVisTile.Block || t2 == TVisTile.BlockBW)
                {
                    nPickup++;
                    SetTile(xN, yN, TVisTile.Clear);
                    carries = true;
                }
                else if (t2 == TVisTile.BlockExit)
                {
                    nPickup++;
                    SetTile(xN, yN, TVisTile.Exit);
                    carries = true;
                }
                else Trace.Assert(false);
            }
        }
        else if (move == TMove.Drop)
        {
            if (!carries)
            {
                mr = TMoveResult.Error;
                errDesc = "Robot je poskušal spustiti kocko, pa je ne nosi.";
                return;
            }
            // Izracunaj lego
            xN = xp + TBoard.DX[(int)dir];
            yN = yp + TBoard.DY[(int)dir];
            t2 = GetTile(xN, yN);
            if (t2 != TVisTile.Clear && t2 != TVisTile.Exit)
            {
                mr = TMoveResult.Error;
                errDesc = "Robot je poskušal odložiti kocko na polje, ki ni prazno.";
                return;
            }
            mr = TMoveResult.Ok;
            errDesc = "OK";
            nDrop++;
            carries = false;
            // A block may be dropped on an exit too, giving BlockExit, which a later PickUp turns
            // back into Exit.
            if (t2 == TVisTile.Clear) 
                SetTile(xN, yN, TVisTile.Block);
            else if (t2 == TVisTile.Exit)
                SetTile(xN, yN, TVisTile.BlockExit);
            else Trace.Assert(false);
        }
        else // najbrz TMove.Nothing
        {
            // This branch does not return, so the view is still recomputed after an unknown move.
            Trace.Assert(false);
            mr = TMoveResult.Error;
            errDesc = "Neznan premik: " + ((int)move).ToString();
        }
        InitSeenNow();
    }

    // BRANJE IN SPREMINJANJE STANJA TERENA

    // Doda interval kotov [from, to] v urejen seznam pokritih intervalov in vrne nov seznam.
    // wasFullyCovered je true, ce je bil interval ze v celoti pokrit; takrat vrne kar cov.
    protected static List<TAngleRange> UpdateCoveredRanges(List<TAngleRange> cov, TAngle from, TAngle to, out bool wasFullyCovered)
    {
        wasFullyCovered = false;
        List<TAngleRange> cov2 = new List<TAngleRange>();

        // Prepisemo vse bloke, ki se zacnejo pred novim blokom.
        int m = cov.Count;
        int i = 0;
        // cov is kept sorted by from with disjoint ranges; every range starting at or before the
        // new from is copied unchanged.
        while (i < m && cov[i].from <= from)
        {
            cov2.Add(cov[i]);
            i++;
        }

        // Kot "from" lahko pokriva le zadnji prepisani blok.
        if (cov2.Count == 0) cov2.Add(new TAngleRange(from, to));
        else
        {
            TAngleRange y = cov2[cov2.Count - 1];
            Debug.Assert(y.from <= from);
            // If that range already reaches the new to, nothing changes and the input list itself
            // is returned; overlapping or touching extends it, otherwise a new range is appended.
            if (to <= y.to)
            {
                wasFullyCovered = true;
                return cov;
            }
            if (from <= y.to) cov2[cov2.Count - 1] = new TAngleRange(y.from, to);
            else cov2.Add(new TAngleRange(from, to));
        }

        // Remaining ranges merge into the growing last range: disjoint ones are appended,
        // overlapping ones extend it, ones inside it vanish. E.g. adding slopes [0.15, 0.5] to
        // [0.1, 0.2], [0.4, 0.6] leaves the single range [0.1, 0.6].
        while (i < m)
        {
            // Tekoci blok v cov2 je ne-prazen.
            TAngleRange y = cov2[cov2.Count - 1];
            if (y.to < cov[i].from) cov2.Add(cov[i]);
            else if (y.to < cov[i].to) cov2[cov2.Count - 1] = new TAngleRange(y.from, cov[i].to);
            i++;
        }

        // Preverimo, ali so bloki urejeni in se ne prekrivajo.
        for (i = 0; i < cov2.Count; i++)
        {
            Debug.Assert(cov2[i].from < cov2[i].to);
            if (i > 0) Debug.Assert(cov2[i - 1].to < cov2[i].from);
        }
        return cov2;
    }

    // Na novo izracuna, kaj robot vidi s trenutne pozicije
    protected void InitSeenNow()
    {
        // Kar je bilo vidno doslej, je bilo vidno prej
        for (int dy = -vis; dy < h + vis; dy++)
            for (int dx = -vis; dx < w + vis; dx++)
                if (m_seen[dy + vis, dx + vis] == TSeen.Now)
                    m_seen[dy + vis, dx + vis] = TSeen.Before;
        // Vse se na novo
        if (seenNow == null) seenNow = new List<TSeenTile>();
        else seenNow.Clear();
        // Smer naprej (tdx, tdy) in smer desno (tex, tey)
        int tdx = TBoard.DX[(int)dir];
        int tdy = TBoard.DY[(int)dir];
        // The column axis uses direction index dir+3 modulo 4, the step TurnRight would face.
        int tex = TBoard.DX[((int)dir+3) % 4];
        int tey = TBoard.DY[((int)dir+3) % 4];

        // Intervali kotov, ki jih ze zakrivajo ovire
        List<TAngleRange> covered = new List<TAngleRange>();
        // Vnaprej pokrijemo kote, strmejse od 45 stopinj
        covered.Add(new TAngleRange(new TAngle(1, -2 * h - 1), new TAngle(1, -1)));
        // Slopes here are column/rows; the two preset ranges hide slopes from -1 outward and from
        // 1 outward, up to a bound no cell's span passes, so only the 90 degree cone ahead can be
        // seen.
        covered.Add(new TAngleRange(new TAngle(1, 1), new TAngle(1, 2 * h + 1)));
        // Vrstice pred robotom
        for (int y = 1; y <= vis; y++)
        {
            // Rows go nearest first and each row from the centre outwards, e.g. y = 2 gives x = 0,
            // 1, -1, 2, -2, so obstacles closer to the robot are registered before the cells they
            // can hide.
            for (int xClk = 0; 2 * xClk <= 4 * y; xClk++)
            {
                int x = ((xClk % 2 == 1) ? -1 : 1) * ((xClk + 1) / 2); // x = 0, 1, -1, 2, -2, ...
                if (Math.Abs(x) > y) continue;
                // from and to are the smallest and largest slopes of the cell's square as seen
                // from the centre of the robot's cell; e.g. y = 2, x = 1 spans 1/5 to 3/3.
                TAngle from = (x <= 0) ? new TAngle(2 * y - 1, 2 * x - 1) : new TAngle(2 * y + 1, 2 * x - 1);
                TAngle to = (x < 0) ? new TAngle(2 * y + 1, 2 * x + 1) : new TAngle(2 * y - 1, 2 * x + 1);

                // Preverimo, ali je polje v celoti zakrito
                bool blocked = false;
                // A cell counts as hidden only when a single covered range contains its whole
                // span; a partly visible cell is reported.
                for (int j = 0; j < covered.Count; j++)
                    if (covered[j].from <= from && to <= covered[j].to)
                    {
                        blocked = true;
                        break;
                    }
                if (blocked) continue;

                // With the robot on the board and |x| <= y <= vis, xt and yt stay inside the
                // padded arrays.
                int xt = xp + y * tdx + x * tex;
                int yt = yp + y * tdy + x * tey;
                SetSeen(xt, yt, TSeen.Now);
                TVisTile vt = GetTile(xt, yt);
                TClientTile ct;
                if (vt == TVisTile.Clear) ct = TClientTile.Clear;
                else if (vt == TVisTile.Exit) ct = TClientTile.Exit;
                else if (vt == TVisTile.Block || vt == TVisTile.BlockBW || vt == TVisTile.BlockExit || vt == TVisTile.Wall || vt == TVisTile.WallBW || vt == TVisTile.OuterWall)
                {                        
                    // Every wall kind on the board's edge is reported as OuterWall, other walls
                    // and all blocks as BlockOrWall, so the client cannot tell a block from an
                    // inner wall.
                    ct = TClientTile.BlockOrWall;
                    if (vt == TVisTile.Wall || vt == TVisTile.WallBW || vt == TVisTile.OuterWall)
                        if (xt == 0 || yt == 0 || xt == w - 1 || yt == h - 1) ct = TClientTile.OuterWall;
                    bool blocked2;
                    // Only obstacles widen the covered slopes; the assertion holds because the
                    // same containment was ruled out just above.
                    covered = UpdateCoveredRanges(covered, from, to, out blocked2);
                    Trace.Assert(!blocked2);
                }
                else
                {
                    Trace.Assert(false);
                    ct = TClientTile.Clear;
                }
                // Position is stored relative to the robot: rows ahead and offset along the column
                // axis.
                seenNow.Add(new TSeenTile(y, x, ct));
            }                               
        }
        seenNow.Sort();
    }
    
    internal TPlayerState Clone()
    {
        TPlayerState ps = (TPlayerState)MemberwiseClone();
        // The arrays and seenNow are copied so moves applied to the clone leave this state unchanged.
        if (m_seen != null) ps.m_seen = (TSeen[,])m_seen.Clone();
        if (m_tiles != null) ps.m_tiles = (TVisTile[,])m_tiles.Clone();
        if (seenNow != null) ps.seenNow = new List<TSeenTile>(seenNow);
        return ps;
    }

    internal TSeen GetSeen(int x, int y)
    {
        // Accessors take board coordinates from -vis to w+vis-1 and shift them by vis; e.g. x =
        // -vis is index 0.
        Debug.Assert(-vis <= x && x < w + vis && -vis <= y && y < h + vis);
        return m_seen[y + vis, x + vis];
    }

    internal void SetSeen(int x, int y, TSeen seen)
    {
        Debug.Assert(-vis <= x && x < w + vis && -vis <= y && y < h + vis);
        m_seen[y + vis, x + vis] = seen;
    }

    internal TVisTile GetTile(int x, int y)
    {
        Debug.Assert(-vis <= x && x < w + vis && -vis <= y && y < h + vis);
        return m_tiles[y + vis, x + vis];
    }

    internal void SetTile(int x, int y, TVisTile tile)
    {
        Debug.Assert(-vis <= x && x < w + vis && -vis <= y && y < h + vis);
        m_tiles[y + vis, x + vis] = tile;
    }
};
