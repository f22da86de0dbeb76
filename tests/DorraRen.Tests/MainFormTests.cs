/*
 * Drives the real MainForm from its private fields and click handlers through reflection, while
 * Player objects play the robot's side of the line protocol over loopback TCP. Each test builds
 * its own form, and Pump runs the WinForms message loop with Application.DoEvents, so timers and
 * work posted back to the form happen while a test waits. Dispose disconnects the player, closes
 * the listening socket and every Player socket, and disposes the form. That frees port 1176 for
 * the next test, which only works because the assembly runs tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DorraRen;
using Xunit;

// Each test makes MainForm as Program.Main does and pumps its message loop so the timers run.
public class MainFormTests : IDisposable
{
    // A corridor from the start to the exit, two steps forward.
    const string corridor = "5 3 1\nZZZZZ\nZ>.xZ\nZZZZZ\n";

    readonly MainForm form;
    /// <summary>
    /// Every Player a test opens is added here, so Dispose closes all of them even when an
    /// assertion fails part way.
    /// </summary>
    readonly List<Player> players = new List<Player>();

    /// <summary>
    /// xUnit makes a new instance of the class for each test, so no form, socket or game state
    /// carries over between tests.
    /// </summary>
    public MainFormTests()
    {
        form = new MainForm();
        form.Show();
    }

    /// <summary>
    /// Order matters here: the disconnect is clicked and pumped for 100 ms before the listening
    /// socket is closed, so the form handles its own disconnect first. Only then are the port and
    /// the client sockets released.
    /// </summary>
    public void Dispose()
    {
        Click("btnDisconnect_Click");
        Pump(() => false, 100);
        ((Socket)Get("srvSocket")).Close();
        foreach (Player p in players)
            p.client.Close();
        form.Dispose();
    }

    /// <summary>
    /// Reads a private instance field by name. A misspelt name makes GetField return null and the
    /// call throw.
    /// </summary>
    object Get(string name)
    {
        return typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    void Set(string name, object value)
    {
        typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
    }

    /// <summary>
    /// Invokes a private instance method. Any exception it throws reaches the test wrapped in a
    /// TargetInvocationException.
    /// </summary>
    object Call(string name, params object[] args)
    {
        return typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
    }

    /// <summary>
    /// Calls an event handler with the form as sender and EventArgs.Empty, the same arguments a
    /// button click passes.
    /// </summary>
    void Click(string handler)
    {
        Call(handler, form, EventArgs.Empty);
    }

    string Status { get { return ((Label)Get("labCurPlayerName")).Text; } }

    ListBox List { get { return (ListBox)Get("lbGameLog"); } }

    // The board as btnOpenBoard_Click takes it from its file dialog; "Začni novo" starts its game.
    void LoadBoard(string text)
    {
        Set("board", ModelTests.Board(text));
        Click("btnNewGame_Click");
    }

    /// <summary>
    /// Returns as soon as the condition holds or the time runs out, and gives no sign which one
    /// happened. Callers therefore assert the condition again afterwards, so a timeout fails the
    /// test instead of passing silently.
    /// </summary>
    static void Pump(Func<bool> until, int ms = 5000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        while (!until() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(5);
        }
    }

    // The remote robot player's side of the protocol, one line at a time.
    class Player
    {
        internal TcpClient client;
        /// <summary>
        /// Holds decoded text that has arrived but not yet been returned as a line. It can hold
        /// part of a line or several lines.
        /// </summary>
        string buf = "";

        internal Player(int port)
        {
            client = new TcpClient("127.0.0.1", port);
        }

        /// <summary>
        /// Reads only while bytes are Available, so it never blocks the message loop. It decodes
        /// only the count that Read actually returned. Used as a Pump condition, it is true once a
        /// whole line is buffered.
        /// </summary>
        bool Receive()
        {
            while (client.Available > 0)
            {
                byte[] b = new byte[client.Available];
                buf += Encoding.ASCII.GetString(b, 0, client.GetStream().Read(b, 0, b.Length));
            }
            return buf.Contains("\n");
        }

        /// <summary>
        /// Waits up to 5 s for a line and fails the test if none arrived. It splits at the first LF
        /// and trims a trailing CR, so CRLF and LF endings give the same text.
        /// </summary>
        internal string Read()
        {
            Pump(Receive);
            Assert.Contains("\n", buf);
            int i = buf.IndexOf('\n');
            string line = buf.Substring(0, i).TrimEnd('\r');
            buf = buf.Substring(i + 1);
            return line;
        }

        internal void Send(string line)
        {
            byte[] b = Encoding.ASCII.GetBytes(line + "\r\n");
            client.GetStream().Write(b, 0, b.Length);
        }

        /// <summary>
        /// Waits 400 ms and requires the buffer to be empty. Any unread earlier line also fails it.
        /// </summary>
        internal void Quiet()
        {
            Pump(Receive, 400);
            Assert.Equal("", buf);
        }

        /// <summary>
        /// A socket that polls readable but has no bytes available has been closed by the other
        /// side.
        /// </summary>
        internal bool Closed()
        {
            return client.Client.Poll(0, SelectMode.SelectRead) && client.Available == 0;
        }
    }

    /// <summary>
    /// Goes through the whole handshake: a greeting beginning with "LabirintViewer ", the AVE
    /// answer, the server's "PRIJAVA USPESNA", then the form's status label naming the player.
    /// </summary>
    Player Login(string name, int port = 1176)
    {
        Player p = new Player(port);
        players.Add(p);
        Assert.StartsWith("LabirintViewer ", p.Read());
        p.Send("AVE " + name);
        Assert.Equal("PRIJAVA USPESNA", p.Read());
        Pump(() => Status == "\"" + name + "\" povezan, igra ni v teku");
        Assert.Equal("\"" + name + "\" povezan, igra ni v teku", Status);
        return p;
    }

    /// <summary>
    /// Connects and reads the greeting but closes without sending AVE, then waits 300 ms so the
    /// form can notice. Tests use it to show the port still greets a new client.
    /// </summary>
    void LeaveAfterGreeting(int port)
    {
        Player p = new Player(port);
        players.Add(p);
        Assert.StartsWith("LabirintViewer ", p.Read());
        p.client.Close();
        Pump(() => false, 300);
    }

    [Fact]
    public void StartListensOn1176WithNoPlayer()
    {
        Assert.Equal("Robot v labirintu", form.Text);
        Assert.Equal("Poslušam na portu 1176.", ((Label)Get("labCurPort")).Text);
        Pump(() => Status == "ni povezave");
        Assert.Equal("ni povezave", Status);
    }

    /// <summary>
    /// Worked example: tile x = 3 starts at 48 + 21 * 3 = 111, and 58 + 21 * 3 = 121 is 10 pixels
    /// into its 20, the tile's middle.
    /// </summary>
    static Color Pixel(Bitmap bm, int x, int y)
    {
        // 200 * 200 pixels and 5 * 5 tiles give tiles of 20 pixels with 1 between, from 48.
        Color c = bm.GetPixel(58 + 21 * x, 58 + 21 * y);
        // Alpha is dropped, so only the RGB values are compared.
        return Color.FromArgb(c.R, c.G, c.B);
    }

    [Fact]
    public void LoadedBoardIsListedAndDrawnInTheColoursOfItsTiles()
    {
        // A 5 * 5 board with visibility 3, with the robot at (1, 2) facing right.
        LoadBoard("5 5 3\nZZZZZ\nZ..BZ\nZ>.xZ\nZ..#Z\nZZZZZ\n");
        // A newly loaded game has exactly one list entry, its start state.
        Assert.Equal("0. (1, 2) desno", Assert.Single(List.Items.Cast<object>()));
        TPlayerState ps = form.gameLog.states[0];
        Bitmap bm = new Bitmap(200, 200);
        // The board is drawn twice, first without and then with a block carried, and only the
        // robot's colour may change between the two.
        for (int carries = 0; carries < 2; carries++)
        {
            ps.carries = carries == 1;
            using (Graphics g = Graphics.FromImage(bm))
                Call("Render", g, 200, 200, ps);
            // Seen now: exit, border, inner wall, block; never seen: faded floor; the robot.
            Assert.Equal(Color.FromArgb(0, 255, 0), Pixel(bm, 3, 2));
            Assert.Equal(Color.FromArgb(0, 80, 0), Pixel(bm, 4, 2));
            Assert.Equal(Color.FromArgb(64, 0, 0), Pixel(bm, 3, 3));
            Assert.Equal(Color.FromArgb(192, 0, 0), Pixel(bm, 3, 1));
            Assert.Equal(Color.FromArgb(208, 208, 193), Pixel(bm, 1, 1));
            Assert.Equal(ps.carries ? Color.FromArgb(255, 0, 0) : Color.FromArgb(0, 0, 0), Pixel(bm, 1, 2));
        }
    }

    /// <summary>
    /// The list's last entry, the state added most recently.
    /// </summary>
    string LastLine { get { return (string)List.Items[List.Items.Count - 1]; } }

    [Fact]
    public void PlayerPlaysStepsToTheEndPausesAndIsDisconnected()
    {
        // Once one player is logged in, the form closes a second connection instead of greeting
        // it.
        Player p = Login("Robi");
        Player second = new Player(1176);
        players.Add(second);
        Pump(second.Closed);
        Assert.True(second.Closed());

        LoadBoard(corridor);
        // Loading a board starts a game, and the player is woken with the board's width, height
        // and visibility.
        Assert.Equal("ZBUDI_SE 5 3 1", p.Read());
        p.Send("BUDEN");
        Click("btnStep_Click");
        // Visibility 1 gives only the three tiles one row ahead, from (1, 1) facing right: left
        // wall, floor straight ahead, right wall.
        Assert.Equal("QV N 3 1 -1 Z 1 0 . 1 1 Z", p.Read());
        p.Send("QVR naprej");
        Pump(() => List.Items.Count == 2);
        Assert.Equal("1. naprej -> (2, 1) desno", LastLine);
        Click("btnStep_Click");
        Assert.Equal("QV N 3 1 -1 Z 1 0 x 1 1 Z", p.Read());
        // Upper case is accepted as a move here.
        p.Send("QVR NAPREJ");
        Assert.Equal("KONEC_IGRE ZMAGA Robot je dosegel izhod.", p.Read());
        // The start state and two moves give three entries, and the winning move's entry also
        // carries the result.
        Assert.Equal(3, List.Items.Count);
        Assert.Equal("2. naprej -> (3, 1) desno  Zmaga: Robot je dosegel izhod.", LastLine);

        // "Igraj do konca" starts the next game; paused, no more questions are asked.
        Click("btnPlay_Click");
        Assert.StartsWith("ZBUDI_SE", p.Read());
        p.Send("BUDEN");
        Assert.StartsWith("QV ", p.Read());
        // The pause comes after the question was sent. The answer is still applied, so the list
        // reaches 2, but Quiet shows no next question follows.
        Click("btnPause_Click");
        p.Send("QVR levo");
        Pump(() => List.Items.Count == 2);
        p.Quiet();
        Click("btnPlay_Click");
        // After "levo", these three moves bring the robot back to facing right and then walk it to
        // the exit.
        foreach (string move in new[] { "desno", "naprej", "naprej" })
        {
            Assert.StartsWith("QV ", p.Read());
            p.Send("QVR " + move);
        }
        Assert.Equal("KONEC_IGRE ZMAGA Robot je dosegel izhod.", p.Read());
        p.Quiet();

        // An unknown move ends the next game.
        Click("btnStep_Click");
        Assert.StartsWith("ZBUDI_SE", p.Read());
        p.Send("BUDEN");
        Assert.StartsWith("QV ", p.Read());
        p.Send("QVR skoci");
        Assert.Equal("KONEC_IGRE NAPAKA Neznan premik: 0", p.Read());
        Pump(() => LastLine.EndsWith("!!! Neznan premik: 0"));
        Assert.EndsWith("!!! Neznan premik: 0", LastLine);

        Click("btnDisconnect_Click");
        // Disconnecting says ADIJO first and then closes the socket.
        Assert.Equal("ADIJO", p.Read());
        Pump(p.Closed);
        Assert.True(p.Closed());
        Pump(() => Status == "ni povezave");

        // A player who leaves while its AVE is awaited makes room for the next one.
        LeaveAfterGreeting(1176);
        Login("Drugi");
    }

    [Fact]
    public void NewGameWithNoBoardWaitsForOne()
    {
        // With no board and no player, new game and step leave the form waiting, so the status is
        // unchanged.
        Click("btnNewGame_Click");
        Click("btnStep_Click");
        Pump(() => false, 200);
        Assert.Equal("ni povezave", Status);
        Player p = Login("Robi");
        // A logged-in player is sent nothing until a board is set.
        Click("btnNewGame_Click");
        p.Quiet();
        LoadBoard(corridor);
        Assert.Equal("ZBUDI_SE 5 3 1", p.Read());
    }

    // Answers "Izberi drug port..." with the text given and closes any error box it shows.
    void ChoosePort(string text)
    {
        // This timer runs on the UI thread, so it ticks while the port dialog's modal loop is
        // running. It fills edPortNo and presses OK on the PortForm, and closes any other extra
        // form, such as an error box.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            // OpenForms is copied with ToList because closing a form changes the collection while
            // it is being enumerated.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                if (f is PortForm)
                {
                    f.Controls.Find("edPortNo", true)[0].Text = text;
                    ((Button)f.Controls.Find("btnOk", true)[0]).PerformClick();
                }
                else if (f != form)
                    f.Close();
        };
        timer.Start();
        Click("btnSelectPort_Click");
        Pump(() => Application.OpenForms.Count == 1, 1000);
        // Disposed here so the timer cannot touch dialogs opened later in the test.
        timer.Dispose();
    }

    [Fact]
    public void AnotherPortTakesPlayersInsteadOf1176()
    {
        // A port out of range is refused and the server stays on 1176.
        ChoosePort("99999");
        Assert.Equal("Poslušam na portu 1176.", ((Label)Get("labCurPort")).Text);
        LeaveAfterGreeting(1176);

        ChoosePort("1177");
        Pump(() => false, 200);
        Assert.Equal("Poslušam na portu 1177.", ((Label)Get("labCurPort")).Text);
        Login("Robi", 1177);
        // Once the form has moved to 1177, nothing listens on 1176 any more, so connecting is
        // refused.
        Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 1176));

        // The test host lets an exception in a socket callback pass, where the program ends: so the
        // accept that a closed listener completes is handed to OnAsyncAccept here, as it would be.
        Socket closed = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        // Port 0 lets the system choose a free port.
        closed.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
        closed.Listen(1);
        IAsyncResult pending = null;
        closed.BeginAccept(ar => pending = ar, closed);
        closed.Close();
        Pump(() => pending != null);
        // The test passes if this completed, failed accept is handled without throwing.
        form.OnAsyncAccept(pending);
    }

    [Fact]
    public void LoadedRecordingStepsAndPlaysToItsLastState()
    {
        string fn = Path.GetTempFileName();
        // The form is given a saved recording of the won game, loaded from a file, instead of a
        // live player.
        ModelTests.Play(ModelTests.wonGame, fn);
        // What btnLoadLog_Click does once its file dialog has given the file.
        Set("gameLogFromFile", new TGameLog(fn));
        Call("RebuildLbGameLog");
        // The file is deleted here, after TGameLog has read it.
        File.Delete(fn);
        // The start state plus seven moves gives eight entries.
        Assert.Equal(8, List.Items.Count);
        Assert.Equal(0, List.SelectedIndex);
        Click("btnStep_Click");
        Assert.Equal(1, List.SelectedIndex);
        // Eight more steps from entry 1 stop at the last entry, 7, instead of running past it.
        for (int i = 0; i < 8; i++)
            Click("btnStep_Click");
        Assert.Equal(7, List.SelectedIndex);

        List.SelectedIndex = 0;
        DateTime start = DateTime.Now;
        Click("btnPlay_Click");
        System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)Get("timerAutorun");
        Pump(() => !timer.Enabled);
        Assert.Equal(7, List.SelectedIndex);
        // Checks that play is paced by timerAutorun, not a jump straight to the last entry.
        Assert.True((DateTime.Now - start).TotalMilliseconds >= 6 * 300);
    }
}
