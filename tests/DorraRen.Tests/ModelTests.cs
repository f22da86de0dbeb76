/*
 * Tests the model without any form or socket: TBoard parsing and saving, TPlayerState move rules
 * and the tiles it sees, and TGameLog saving and loading. A 7 * 5 maze is parsed from text for
 * each case. Move builds a fresh state for every case, and Play records a game to a file that both
 * this class and MainFormTests read back. The assembly attribute below turns off parallel runs for
 * every test class, including the form tests that share a port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ModelTests
{
    /// <summary>
    /// Parses the text through a StreamReader, the same way it would be read from a file.
    /// </summary>
    internal static TBoard Board(string text)
    {
        return new TBoard(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text))));
    }

    // 7 * 5: floor, a block ahead of the start, an exit and an inner wall in the middle row.
    const string maze =
        "7 5 2\n" +
        "ZZZZZZZ\n" +
        "Z.....Z\n" +
        "Z>B.x#Z\n" +
        "Z.....Z\n" +
        "ZZZZZZZ\n";

    /// <summary>
    /// A fresh board for each call means no case sees what an earlier move changed. Success is
    /// reported as Ok with the text "OK".
    /// </summary>
    static TPlayerState Move(int x, int y, TDir dir, bool carries, TMove move, TMoveResult expected, string why)
    {
        TPlayerState ps = new TPlayerState(Board(maze), x, y, dir);
        ps.carries = carries;
        TMoveResult mr;
        string errDesc;
        ps.ApplyMove(move, out mr, out errDesc);
        Assert.Equal(expected, mr);
        Assert.Equal(why, errDesc);
        return ps;
    }

    [Fact]
    public void BoardLoadsEveryTileAndSavesTheSameText()
    {
        // The header has trailing spaces and the lines end in CRLF, and several letters are
        // accepted for each kind of tile.
        TBoard b = Board("6 5 3  \r\nzZZZZz\r\nZ.xX:Z\r\nZBbOvZ\r\nZw#W.Z\r\nZZzZZZ\r\n");
        // The 'v' at (4, 2) marks the start and gives the start direction Down.
        Assert.Equal(new[] { 6, 5, 3, 4, 2 }, new[] { b.w, b.h, b.vis, b.xStart, b.yStart });
        Assert.Equal(TDir.Down, b.dirStart);
        string tiles = "";
        for (int y = 0; y < b.h; y++)
            for (int x = 0; x < b.w; x++)
                tiles += (int)b.tiles[y, x];
        // Tile codes from the parse: 0 is floor, including the start square, 1 is an exit, 2 is a
        // block and 4 is any wall.
        Assert.Equal("444444" + "401114" + "422204" + "444404" + "444444", tiles);

        string fn = Path.GetTempFileName();
        b.Save(fn);
        string saved = File.ReadAllText(fn);
        // Code 4 is written as Z on the border and # inside, and each kind of tile is written with
        // a single letter.
        Assert.Equal("6 5 3\nZZZZZZ\nZ.xxxZ\nZBBBvZ\nZ###.Z\nZZZZZZ\n", saved.Replace("\r\n", "\n"));
        // Loading the saved text and saving it again gives the same file, so saving is stable.
        new TBoard(fn).Save(fn);
        Assert.Equal(saved, File.ReadAllText(fn));
        File.Delete(fn);
    }

    [Fact]
    public void BoardFileThatDoesNotParseThrows()
    {
        // Each kind of bad input gives its own exception: a header that is not numbers, fewer rows
        // than the height says, and a row shorter than the width.
        Assert.Throws<FormatException>(() => Board("w h 2\n..\n"));
        Assert.Throws<NullReferenceException>(() => Board("3 3 1\n...\n...\n"));
        Assert.Throws<IndexOutOfRangeException>(() => Board("3 2 1\n...\n..\n"));
    }

    [Fact]
    public void ForwardMovesOntoFloorAndExitAndCrashesIntoWallOrBlock()
    {
        TPlayerState ps = Move(1, 1, TDir.Right, false, TMove.Forward, TMoveResult.Ok, "OK");
        Assert.Equal(2, ps.xp);
        Move(3, 2, TDir.Right, false, TMove.Forward, TMoveResult.Won, "Robot je dosegel izhod.");
        // Worked example: Up from (4, 1) leads to the border at (4, 0). The robot crashes and
        // stays at y = 1, so Up lowers y.
        ps = Move(4, 1, TDir.Up, false, TMove.Forward, TMoveResult.Error, "Robot se je zaletel.");
        Assert.Equal(1, ps.yp);
        Assert.Equal("naprej -> (4, 1) gor  !!! Robot se je zaletel.", ps.GetListBoxString());
        // The block at (2, 2) stops forward motion just as a wall does.
        Move(1, 2, TDir.Right, false, TMove.Forward, TMoveResult.Error, "Robot se je zaletel.");
    }

    [Fact]
    public void TurnsGoCounterClockwiseForLeft()
    {
        Assert.Equal(TDir.Up, Move(1, 1, TDir.Right, false, TMove.TurnLeft, TMoveResult.Ok, "OK").dir);
        Assert.Equal(TDir.Down, Move(1, 1, TDir.Right, false, TMove.TurnRight, TMoveResult.Ok, "OK").dir);
        Assert.Equal(TDir.Right, Move(1, 1, TDir.Down, false, TMove.TurnLeft, TMoveResult.Ok, "OK").dir);
        Assert.Equal(TDir.Left, Move(1, 1, TDir.Right, false, TMove.UTurn, TMoveResult.Ok, "OK").dir);
    }

    [Fact]
    public void PickUpTakesABlockButNotAWallNorASecondBlock()
    {
        // Picking up the block ahead clears its tile.
        TPlayerState ps = Move(1, 2, TDir.Right, false, TMove.PickUp, TMoveResult.Ok, "OK");
        Assert.True(ps.carries);
        Assert.Equal(TVisTile.Clear, ps.GetTile(2, 2));
        // Facing the wall, pick up reports Ok but carries nothing and leaves the wall in place.
        ps = Move(1, 1, TDir.Up, false, TMove.PickUp, TMoveResult.Ok, "OK");
        Assert.False(ps.carries);
        Assert.Equal(TVisTile.Wall, ps.GetTile(1, 0));
        Move(1, 2, TDir.Right, true, TMove.PickUp, TMoveResult.Error, "Robot je poskušal pobrati še nekaj, pa že nosi eno kocko.");
        Move(1, 1, TDir.Right, false, TMove.PickUp, TMoveResult.Error, "Robot je poskušal pobrati prazno polje.");
    }

    [Fact]
    public void DropPutsTheBlockOnFloorOrExitOnly()
    {
        // Dropping on floor makes a Block, and dropping on the exit makes a BlockExit.
        TPlayerState ps = Move(1, 1, TDir.Right, true, TMove.Drop, TMoveResult.Ok, "OK");
        Assert.False(ps.carries);
        Assert.Equal(TVisTile.Block, ps.GetTile(2, 1));
        Assert.Equal(TVisTile.BlockExit, Move(3, 2, TDir.Right, true, TMove.Drop, TMoveResult.Ok, "OK").GetTile(4, 2));
        Move(1, 2, TDir.Right, true, TMove.Drop, TMoveResult.Error, "Robot je poskušal odložiti kocko na polje, ki ni prazno.");
        Move(1, 1, TDir.Right, false, TMove.Drop, TMoveResult.Error, "Robot je poskušal spustiti kocko, pa je ne nosi.");
    }

    /// <summary>
    /// Joins each seen tile's protocol text, the same triples the QV line carries.
    /// </summary>
    static string Seen(TPlayerState ps)
    {
        List<string> s = new List<string>();
        foreach (TSeenTile t in ps.seenNow)
            s.Add(t.ToStrForComm());
        return string.Join(" ", s);
    }

    [Fact]
    public void WallsAndBlocksHideWhatIsBehindThem()
    {
        // The block right ahead hides all of the row behind it.
        Assert.Equal("1 0 #", Seen(new TPlayerState(Board(maze), 1, 2, TDir.Right)));
        // A move in the next state of a game leaves what the earlier state sees.
        TGameLog log = new TGameLog(Board(maze));
        TMoveResult mr;
        string errDesc;
        log.ApplyMove(TMove.TurnLeft, out mr, out errDesc);
        Assert.Equal("1 0 #", Seen(log.states[0]));
        // Nothing in the way: sorted by the angle column/rowsAhead, nearer first; the border is Z.
        TPlayerState ps = new TPlayerState(Board(maze), 3, 2, TDir.Right);
        Assert.Equal("1 -1 . 2 -2 Z 2 -1 . 1 0 x 2 0 # 2 1 . 1 1 . 2 2 Z", Seen(ps));
    }

    // Picks up the block, drops it above the start and walks to the exit.
    internal static readonly TMove[] wonGame = { TMove.PickUp, TMove.TurnLeft, TMove.Drop, TMove.TurnRight, TMove.Forward, TMove.Forward, TMove.Forward };

    /// <summary>
    /// Plays the moves from the maze's start, saves the game to the file and returns the log.
    /// </summary>
    internal static TGameLog Play(TMove[] moves, string fileName)
    {
        TGameLog log = new TGameLog(Board(maze));
        log.playerName = "Eva Novak";
        TMoveResult mr;
        string errDesc;
        foreach (TMove m in moves)
            log.ApplyMove(m, out mr, out errDesc);
        log.Save(fileName);
        return log;
    }

    /// <summary>
    /// Records each state's list text together with its carries flag, so two logs can be compared
    /// state by state.
    /// </summary>
    static List<string> States(TGameLog log)
    {
        List<string> s = new List<string>();
        foreach (TPlayerState st in log.states)
            s.Add(st.GetListBoxString() + " " + st.carries);
        return s;
    }

    [Fact]
    public void SavedGameReadsBackWithTheSameStatesAndPlayer()
    {
        string fn = Path.GetTempFileName();
        TMove[] crash = { TMove.TurnLeft, TMove.Forward, TMove.Forward };
        foreach (TMove[] moves in new[] { wonGame, crash })
        {
            List<string> played = States(Play(moves, fn));
            string[] lines = File.ReadAllLines(fn);
            TGameLog log = new TGameLog(fn);
            Assert.Equal("Eva Novak", log.playerName);
            Assert.Equal(played, States(log));
            log.Save(fn);
            Assert.Equal(lines, File.ReadAllLines(fn));
            // The saved file's last line holds the game's result and its message.
            Assert.Equal(moves == crash ? "Error Robot se je zaletel." : "Won Robot je dosegel izhod.", lines[lines.Length - 1]);
        }
        // The crash game was saved last. TurnLeft, Forward to (1, 1), then Forward into the border
        // leaves state 3 at (1, 1), carrying nothing.
        Assert.Equal("naprej -> (1, 1) gor  !!! Robot se je zaletel. False", States(new TGameLog(fn))[3]);
        File.Delete(fn);
    }
}
