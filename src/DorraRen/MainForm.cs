/*
 * Hosts a maze game viewer that listens on a TCP port for one remote player, drives that player
 * through a line-based text protocol, records every resulting game state and draws the selected
 * state. TPlayerConn owns the player socket and a state machine: each SendLine is completed by
 * OnSend, which advances the state and, where a reply is due, arms a receive that OnRecv and
 * OnRecvLine turn into the next state. The form never blocks on the socket; timerNet polls every
 * 50 ms and, guided by startGameFlag, moveWaitFlag and playOneStepFlag, calls ProcessStartGame,
 * ProcessMove and ProcessPlayGame in that order. The gameLog property prefers a log loaded from
 * file over the live connection's log, and the list box, playback timer and Render all read from
 * whichever it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace DorraRen
{
    public class MainForm : Form
    {
        /// <summary>
        /// Initial value of curPort; btnSelectPort_Click can move the listener to another port
        /// afterwards.
        /// </summary>
        const int defaultPort = 1176;
        const bool useOffscreen = true;

        /// <summary>
        /// Board loaded by the user or taken from a loaded log; null until then, and passed to
        /// playerConn.InitGame and StartGame whenever a new game is set up.
        /// </summary>
        TBoard board;
        /// <summary>
        /// Last board and log paths, used only to preset the file dialogs; an empty string means no
        /// preset. Loading a log sets both to the log's path.
        /// </summary>
        string fnCurBoard;
        string fnCurLog;

        /// <summary>
        /// Back buffer reused across paints and replaced only when the picture box changes size.
        /// </summary>
        Bitmap bmOffscreen = null;

        /// <summary>
        /// Indexed [TVisTile, TSeen]; built on first Render, and null means not yet built.
        /// </summary>
        Color[,] tileColors = null;
        Brush[,] tileBrushes = null;


        //Mreža.
        System.Net.Sockets.Socket srvSocket = null;
        DateTime lastAcceptTime = DateTime.MinValue;
        /// <summary>
        /// The one player connection; a new instance copied from the old one replaces it on each
        /// accepted socket and on each disconnect, so the player name, board and log carry over.
        /// </summary>
        TPlayerConn playerConn = null;

        //Z oddaljenim strežnikom.
        bool startGameFlag = false;
        /// <summary>
        /// startGameFlag asks the next timerNet tick to send a game start; moveWaitFlag is set once
        /// a QV question is out and stays set until ProcessMove applies the answer, so at most one
        /// question is ever outstanding.
        /// </summary>
        bool moveWaitFlag = false;

        private Label label1;
        private Label labFnCurBoard;
        private Button btnOpenBoard;
        private Label labCurPlayerName;
        private Label label3;
        private Label labCurPort;
        private Button btnSelectPort;
        private ListBox lbGameLog;
        private Label label2;
        private Button btnSaveLog;
        private Button btnLoadLog;
        private Button btnNewGame;
        private Button btnStep;
        private Button btnPlay;
        private PictureBox pbGame;
        private Button btnDisconnect;
        private OpenFileDialog dlgOpenLab;
        /// <summary>
        /// timerAutorun steps through a log loaded from file; timerNet drives the network side. The
        /// designer sets both to 50 ms.
        /// </summary>
        private Timer timerAutorun;
        private Button btnPause;
        private Timer timerNet;
        private SaveFileDialog dlgSave;

        private System.ComponentModel.IContainer components = null;


        //To je povezava, s katero prejemamo premike oddaljenega igralca.
        enum TConnState {
            NotConnected,  //nimamo povezave z oddaljenim strežnikom
            SendSrvInfo, RecvAve, SendAveConfirm, //začetno rokovanje -- pošiljamo / prebiramo
            SendQV, RecvQVR,  //vprašanje o premiku
            SendZbudiSe, RecvBuden, //obvestilo o igri
            SendKonec, //obvestilo o koncu igre
            SendAdijo, //obvestilo o zaprtju povezave
            OutsideGame, //povezava je konzistentna, igra ne teče
            InGame  //povezava je konzistentna, igra teče
        }

        //Podatki o povezavi z oddaljenim strežnikom
        class TPlayerConn
        {
            /// <summary>
            /// Receives are done in chunks of at most 10 bytes, so a longer line builds up in
            /// recvStr over several OnRecv calls.
            /// </summary>
            const int recvBufLen = 10;

            /// <summary>
            /// Player name from the AVE line; kept across reconnects by the copy constructor.
            /// </summary>
            internal string name;
            /// <summary>
            /// Also passed as AsyncState to every BeginSend and BeginReceive, which lets OnSend
            /// tell whether the state moved on while the send was in flight.
            /// </summary>
            internal TConnState state;
            internal System.Net.Sockets.Socket socket;

            /// <summary>
            /// Per-connection board and log, both null after InitGame is given a null board.
            /// </summary>
            internal TBoard board;
            internal TGameLog gameLog;
            /// <summary>
            /// Set by OnRecvLine when a QVR answer parses, cleared by SendQV and read by
            /// ProcessMove.
            /// </summary>
            internal bool moveReceived = false;
            internal TMove lastMove;

            /// <summary>
            /// StartRecv allocates the buffer and empties recvStr; recvStr holds received text that
            /// has no '\n' yet.
            /// </summary>
            byte[] recvBuf = null;
            string recvStr = "";

            internal TPlayerConn()
            {
                // A fresh connection has no name, no game and no socket.
                name = "";
                state = TConnState.NotConnected;
                board = null;
                gameLog = null;
                socket = null;
            }

            //carries over last player name
            internal TPlayerConn(TPlayerConn other)
            {
                // Copies the name, board and log but not the socket, and starts in NotConnected,
                // so a player who reconnects keeps the game shown on screen.
                name = other.name;
                board = other.board;
                gameLog = other.gameLog;
                state = TConnState.NotConnected;
                socket = null;
            }

            internal string GetStatus()
            {
                // Status text for RefreshControls, one per state; the default branch serves only
                // values outside the enum.
                switch (state)
                {
                    case TConnState.NotConnected:
                        return "ni povezave";
                    case TConnState.SendSrvInfo:
                        return "pošiljam podatke o strežniku";
                    case TConnState.RecvAve:
                        return "cakam na ime igralca";
                    case TConnState.SendAveConfirm:
                        return "pošiljam potrditev prijave";
                    case TConnState.SendQV:
                        return "pošiljam vprašanje o premiku";
                    case TConnState.RecvQVR:
                        return "prebiram premik";
                    case TConnState.SendZbudiSe:
                        return "pošiljam obvestilo o zacetku igre";
                    case TConnState.RecvBuden:
                        return "cakam na odgovor na obvestilo o zacetku igre";
                    case TConnState.SendKonec:
                        return "pošiljam obvestilo o koncu igre";
                    case TConnState.SendAdijo:
                        return "pošiljam obvestilo o prekinitvi zveze";
                    case TConnState.OutsideGame:
                        return "povezan, igra ni v teku";
                    case TConnState.InGame:
                        return "povezan, igra je v teku";
                    default:
                        return "???";
                }
            }

            internal void EndGame(TMoveResult mr, string why)
            {
                // Without a connection there is nobody to tell. Otherwise a KONEC_IGRE line goes
                // out: Won gives ZMAGA, Error gives NAPAKA and every other result PREKINITEV,
                // followed by the reason. For example EndGame(TMoveResult.Ok, "x") sends
                // "KONEC_IGRE PREKINITEV x".
                if (state == TConnState.NotConnected)
                    return;

                // The state is set before sending so that OnSend sees the same value in AsyncState
                // and moves on to OutsideGame.
                state = TConnState.SendKonec;
                string verdict_s =
                    "KONEC_IGRE " +
                        (mr == TMoveResult.Won ? "ZMAGA" :
                        (mr == TMoveResult.Error ? "NAPAKA" : "PREKINITEV"));

                // Line breaks and tabs in the reason become spaces so the message stays one
                // protocol line; "a\nb" is sent as "a b".
                SendLine(verdict_s + " " + why.Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' '));
            }

            internal void InitGame(TBoard board_)
            {
                // A null board clears the game so that the gameLog property returns null and
                // nothing is drawn.
                if (board_ == null)
                {
                    board = null;
                    gameLog = null;
                    return;
                }

                // The connection keeps board_.Clone() rather than the caller's board and starts a
                // new TGameLog on it, labelled with the current player name.
                board = board_.Clone();
                gameLog = new TGameLog(board);
                gameLog.playerName = name;
            }

            internal void StartGame(TBoard board_)
            {
                // InitGame runs first because the ZBUDI_SE line reads its size and visibility from
                // the cloned board; a 20 by 15 board with visibility 3 sends "ZBUDI_SE 20 15 3".
                // With a null board nothing is sent and the state is unchanged.
                InitGame(board_);
                if (board == null)
                    return;
                string zbudi_str = String.Format("ZBUDI_SE {0} {1} {2}", board.w, board.h, board.vis);
                state = TConnState.SendZbudiSe;
                SendLine(zbudi_str);
            }

            internal void SendQV()
            {
                // Clears the previous answer so ProcessMove cannot apply a stale move before the
                // new QVR arrives.
                moveReceived = false;
                lastMove = TMove.Nothing;

                bool canMove;
                List<TSeenTile> seenTiles;
                // Requires a game log, so this is called only after StartGame; ProcessPlayGame
                // calls it in InGame.
                gameLog.GetDataForNextMove(out canMove, out seenTiles);

                // Builds "QV B n" when the player can move or "QV N n" when it can't, then one
                // text item per seen tile, with n equal to the tile count; two tiles give "QV B 2"
                // followed by two items.
                string qv_str = String.Format("QV {0} {1}", canMove ? "B" : "N", seenTiles.Count);
                for (int i = 0; i < seenTiles.Count; i++)
                    qv_str += " " + seenTiles[i].ToStrForComm();

                state = TConnState.SendQV;
                SendLine(qv_str);
            }

            /// <summary>
            /// Send completion callback, which may run off the UI thread. It moves the state
            /// machine one step forward from the state the send was started in.
            /// </summary>
            protected void OnSend(IAsyncResult ar)
            {
                try
                {
                    TConnState st = (TConnState)ar.AsyncState;
                    socket.EndSend(ar);

                    // If the state changed while the send was in flight, for example Disconnect
                    // switched to SendAdijo, this stale completion is ignored so it cannot
                    // overwrite the newer state.
                    if (st == state)
                    {
                        switch (st)
                        {
                            // After the server info the peer must answer with AVE, so a receive is
                            // armed.
                            case TConnState.SendSrvInfo:
                                state = TConnState.RecvAve;
                                StartRecv();
                                break;

                            // The handshake is finished; no receive is armed and the connection
                            // idles until the timer sends something.
                            case TConnState.SendAveConfirm:
                                state = TConnState.OutsideGame;
                                break;

                            // Question sent; now wait for the QVR answer.
                            case TConnState.SendQV:
                                state = TConnState.RecvQVR;
                                StartRecv();
                                break;

                            // Game start announced; now wait for BUDEN.
                            case TConnState.SendZbudiSe:
                                state = TConnState.RecvBuden;
                                StartRecv();
                                break;

                            // The end-of-game notice is out; the connection stays open for further
                            // games.
                            case TConnState.SendKonec:
                                state = TConnState.OutsideGame;
                                break;

                            // The socket is closed only once ADIJO has gone out in full.
                            case TConnState.SendAdijo:
                                socket.Close();
                                socket = null;
                                state = TConnState.NotConnected;
                                break;

                            default:
                                System.Diagnostics.Debug.WriteLine("OnSend: state = " + st + ", wtf?");
                                break;
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Any send failure drops the connection without a goodbye.
                    System.Diagnostics.Debug.WriteLine(exc.ToString());
                    AbortConn();
                }
            }

            internal void OnConnect(System.Net.Sockets.Socket socket_)
            {
                // An older socket is closed first, since this object holds a single connection.
                if (socket != null)
                {
                    socket.Close();
                    socket = null;
                }
                socket = socket_;
                // The handshake opens by sending "LabirintViewer " followed by the application's
                // product version.
                state = TConnState.SendSrvInfo;
                SendLine("LabirintViewer " + Application.ProductVersion);
            }

            internal void Disconnect()
            {
                // Graceful hang-up: ADIJO is sent and OnSend closes the socket afterwards.
                if (state == TConnState.NotConnected)
                    return;

                state = TConnState.SendAdijo;
                SendLine("ADIJO");
            }

            /// <summary>
            /// Immediate close without any message, used after every protocol or IO error; the next
            /// state is NotConnected, which lets OnAsyncAccept take a new player.
            /// </summary>
            protected void AbortConn()
            {
                try
                {
                    if (socket != null)
                        socket.Close();
                    socket = null;
                    state = TConnState.NotConnected;
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Debug.WriteLine(exc.ToString());
                }
            }

            protected void OnRecvLine(string line)
            {
                // Lines arriving in a state with no case below are logged and otherwise dropped.
                System.Diagnostics.Debug.WriteLine("Received line \"" + line + "\".");

                switch (state)
                {
                    case TConnState.RecvAve:
                        // The reply must start with "AVE " including the space; the rest, trimmed,
                        // is the name, so "AVE  Robi " yields "Robi". Anything else ends the
                        // connection.
                        if (!line.StartsWith("AVE "))
                        {
                            AbortConn();
                        }
                        else
                        {
                            name = line.Substring(4).Trim();
                            // Updates a game log that already exists as well, so a game set up
                            // before the login carries the name.
                            if (gameLog != null)
                                gameLog.playerName = name;
                            state = TConnState.SendAveConfirm;
                            SendLine("PRIJAVA USPESNA");
                        }
                        break;

                    case TConnState.RecvQVR:
                        try
                        {
                            // Only the second space-separated token is read, lowercased and turned
                            // into a move by TPlayerState.StrToMoveForComm. A one-token reply
                            // makes qv_cmd[1] throw, which lands in the catch and aborts.
                            string[] qv_cmd = line.Split(new char[] { ' ' });
                            string movestr = qv_cmd[1].ToLower();
                            TMove mv = TPlayerState.StrToMoveForComm(movestr);

                            moveReceived = true;
                            lastMove = mv;
                        }
                        catch (Exception exc)
                        {
                            System.Diagnostics.Debug.Write(exc.ToString());
                            AbortConn();
                            break;
                        }
                        // The state returns to InGame only after a move parsed; ProcessMove waits
                        // for exactly this together with moveReceived.
                        state = TConnState.InGame;
                        break;

                    case TConnState.RecvBuden:
                        // Any line starting with BUDEN confirms the game start; anything else
                        // aborts.
                        if (!line.StartsWith("BUDEN"))
                        {
                            AbortConn();
                        }
                        else
                            state = TConnState.InGame;
                        break;

                    case TConnState.SendZbudiSe:
                        break;
                }

            }

            /// <summary>
            /// Receive completion callback; it either completes a line or arms the next chunk.
            /// </summary>
            protected void OnRecv(IAsyncResult ar)
            {
                try
                {
                    // A null socket means the connection was closed or aborted meanwhile, so the
                    // data is dropped.
                    if (socket == null)
                        return;

                    int len = socket.EndReceive(ar);

                    // Each byte maps straight to the char with the same code, matching SendLine's
                    // encoding; byte 0xE9 becomes 'é'.
                    char[] trans = new char[len];
                    for (int i = 0; i < len; i++)
                        trans[i] = (char)recvBuf[i];
                    string recvd = new string(trans);
                    recvStr += recvd;

                    // A zero length means the peer closed; nothing is appended and, unless a line is
                    // already buffered, the connection is aborted.
                    if (len > 0)
                        System.Diagnostics.Debug.Write(recvd);

                    // Only the first '\n'-terminated line is handled here and no further receive
                    // is armed; the next receive comes from OnSend once the next message has gone
                    // out.
                    int crlfpos = recvStr.IndexOf("\n");
                    if (crlfpos >= 0)
                    {
                        string line = recvStr.Substring(0, crlfpos);
                        recvStr = recvStr.Substring(crlfpos + 1);

                        // Trim also strips the '\r' of a CRLF ending, so "BUDEN\r" arrives as
                        // "BUDEN".
                        line = line.Trim();
                        OnRecvLine(line);
                    }
                    else if (len == 0)
                        AbortConn();
                    else
                    {
                        // No full line yet: read the next chunk into the same buffer.
                        socket.BeginReceive(recvBuf, 0, recvBufLen, System.Net.Sockets.SocketFlags.None, OnRecv, state);
                    }
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Debug.WriteLine(exc.ToString());
                    AbortConn();
                }
            }

            protected void StartRecv()
            {
                try
                {
                    // A fresh buffer and empty accumulator for each expected reply.
                    recvBuf = new byte[recvBufLen];
                    recvStr = "";
                    socket.BeginReceive(recvBuf, 0, recvBufLen, System.Net.Sockets.SocketFlags.None, OnRecv, state);
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Debug.WriteLine(exc.ToString());
                    AbortConn();
                }
            }

            protected void SendLine(string s)
            {
                try
                {
                    // Lines end in CRLF and go out one byte per char; a char above 255 becomes a
                    // space, so 'č' is sent as ' ' while 'é' is sent as byte 0xE9.
                    s = s + "\r\n";
                    int s_len = s.Length;
                    byte[] sendBuf = new byte[s_len];
                    for (int i = 0; i < s_len; i++)
                    {
                        int c = s[i];
                        if (c < 0 || c > 255)
                            c = ' ';
                        sendBuf[i] = (byte)c;
                    }
                    System.Diagnostics.Debug.Write("Sending line \"" + s.Trim() + "\".");
                    // Without a socket nothing is sent and OnSend never runs, so the state stays
                    // in its Send value.
                    if (socket != null)
                        socket.BeginSend(sendBuf, 0, s_len, System.Net.Sockets.SocketFlags.None, OnSend, state);
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Debug.WriteLine(exc.ToString());
                    AbortConn();
                }
            }
        }


        /// <summary>
        /// Controls must exist before the labels are filled in, hence InitializeComponent first;
        /// InitSrvSocket then starts listening on the default port.
        /// </summary>
        public MainForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            board = null;    //uninitialized
            playerConn = new TPlayerConn();
            gameLogFromFile = null;
            fnCurBoard = "";
            fnCurLog = "";
            isAutoRun = false;
            msPerMove = 300;

            labCurPlayerName.Text = "(ni)";

            curPort = defaultPort;
            labFnCurBoard.Text = "(ni)";

            InitSrvSocket();
        }


        //Vrne trenutno relevantni gameLog, ki je ali v datoteki ali pa pri povezavi.
        //Kadar je null, to pomeni, da se ni treba nič prikazovati, če je, da se prikazuje posnetek igre, pa
        //tudi ne bi bilo treba nič spreminati.
        internal TGameLog gameLog
        {
            // A log loaded from file wins over the live connection's log; null when neither
            // exists.
            get
            {
                if (gameLogFromFile != null)
                    return gameLogFromFile;
                else if (playerConn != null)
                    return playerConn.gameLog;
                else
                    return null;
            }
        }

        void RebuildLbGameLog()
        {
            // BeginUpdate and EndUpdate frame the rebuild, and the finally block keeps the list
            // box from staying suspended if a step throws.
            lbGameLog.BeginUpdate();

            try
            {
                lbGameLog.Items.Clear();

                TGameLog gameLog_ = gameLog;
                if (gameLog_ != null)
                {
                    // One row per game state, numbered from 0, so row i always shows states[i];
                    // pbGame_Paint and ProcessMove depend on this.
                    for (int i = 0; i < gameLog_.states.Count; i++)
                    {
                        string s = String.Format("{0}. {1}", i, gameLog_.states[i].GetListBoxString());
                        lbGameLog.Items.Add(s);
                    }
                }

                // Selects the first state, or nothing on an empty log.
                lbGameLog.SelectedIndex = (lbGameLog.Items.Count > 0) ? 0 : -1;

                RepaintGame();
            }
            finally
            {
                lbGameLog.EndUpdate();
            }
        }

        void RepaintGame()
        {
            // Invalidate followed by Refresh paints synchronously instead of waiting for the
            // message queue.
            pbGame.Invalidate();
            pbGame.Refresh();
        }


        private void btnNewGame_Click(object sender, EventArgs e)
        {
            // Drops any replay and rebuilds the live game from the current board; startGameFlag
            // makes the next timerNet tick announce it once the connection is OutsideGame.
            gameLogFromFile = null;
            if (playerConn != null)
            {
                playerConn.InitGame(board);
                startGameFlag = true;
            }

            RebuildLbGameLog();
        }


        void StopCurrentGame(TMoveResult mr, string why)
        {
            // Tells the connected player the game is over; without a connection EndGame returns at
            // once.
            if (playerConn != null)
                playerConn.EndGame(mr, why);
        }

        void ErrorBox(string s)
        {
            MessageBox.Show(this, s, "Napaka", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        void ExclaimBox(string s)
        {
            MessageBox.Show(this, s, "Napaka", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private void btnOpenBoard_Click(object sender, EventArgs e)
        {
            // Presets the dialog with the last board file.
            string fn = fnCurBoard;
            if (fn != null && fn.Length > 0)
            {
                dlgOpenLab.InitialDirectory = Path.GetDirectoryName(fn);
                dlgOpenLab.FileName = Path.GetFileName(fn);
            }

            if (dlgOpenLab.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    string new_fn = dlgOpenLab.FileName;
                    // The new board is built before anything else changes, so a load failure,
                    // shown by ErrorBox below, leaves the current board, game and connection as
                    // they were.
                    TBoard new_board = new TBoard(new_fn);

                    // The running game is ended with Ok, which the player receives as PREKINITEV,
                    // before the board is replaced.
                    StopCurrentGame(TMoveResult.Ok, "uporabnik bi rad nalozil drugo igralno polje");
                    fnCurBoard = new_fn;
                    board = new_board;
                    labFnCurBoard.Text = String.Format("{0} (velikost {1} * {2}, vidljivost {3})", fnCurBoard, board.w, board.h, board.vis);
                    gameLogFromFile = null;

                    // With a connection object the new board becomes the live game and a start is
                    // queued; otherwise it is shown as a one-state log.
                    if (playerConn != null)
                    {
                        playerConn.InitGame(board);
                        startGameFlag = true;
                    }
                    else
                        gameLogFromFile = new TGameLog(board);


                    RebuildLbGameLog();
                }
                catch (Exception exc)
                {
                    ErrorBox(exc.ToString());
                }

            }
        }

        private void btnLoadLog_Click(object sender, EventArgs e)
        {
            // Uses the same open dialog as for boards, preset with the last log path.
            string fn = fnCurLog;
            if (fn != null && fn.Length > 0)
            {
                dlgOpenLab.InitialDirectory = Path.GetDirectoryName(fn);
                dlgOpenLab.FileName = Path.GetFileName(fn);
            }

            if (dlgOpenLab.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    string new_fn = dlgOpenLab.FileName;
                    // As with boards, the log is parsed before any state changes, so a bad file
                    // leaves everything as it was.
                    TGameLog new_log = new TGameLog(new_fn);

                    StopCurrentGame(TMoveResult.Ok, "uporabnik bi rad nalozil nek posnetek igre");
                    fnCurBoard = new_fn;
                    fnCurLog = new_fn;
                    // Setting gameLogFromFile switches the gameLog property to replay mode; the
                    // log's board becomes the current board, so a new game afterwards is played on
                    // it.
                    gameLogFromFile = new_log;
                    board = new_log.board;
                    labFnCurBoard.Text = String.Format("{0} (velikost {1} * {2}, vidljivost {3})", fnCurBoard, board.w, board.h, board.vis);

                    RebuildLbGameLog();
                }
                catch (Exception exc)
                {
                    ErrorBox(exc.ToString());
                }

            }
        }

        /// <summary>
        /// Linear interpolation from a to b by lambda, rounded and clamped to [min, max]; a=0,
        /// b=160, lambda=0.5 gives 80.
        /// </summary>
        private static int LinMix(int a, int b, double lambda, int min, int max)
        {
            int ret = (int)Math.Round(a * (1 - lambda) + b * lambda);
            if (ret < min)
                ret = min;
            else if (ret > max)
                ret = max;
            return ret;
        }

        /// <summary>
        /// Mixes each channel separately and returns an opaque colour; Exit's (0,255,0) moved 20%
        /// toward (160,160,160) gives (32,236,32).
        /// </summary>
        static Color MixColor(Color a, Color b, double lambda)
        {
            return Color.FromArgb(
                LinMix(a.R, b.R, lambda, 0, 255),
                LinMix(a.G, b.G, lambda, 0, 255),
                LinMix(a.B, b.B, lambda, 0, 255));
        }
        

        void InitTileColorsAndBrushes()
        {
            // Built once and then reused by every Render.
            if (tileColors != null)
                return;

            // Rows cover TVisTile values 0 to Max-1 and columns the three TSeen values; only the
            // Now column is set by hand.
            const int nTiles = (int)TVisTile.Max;
            const int nSeens = 3;

            tileColors = new Color[nTiles, nSeens];
            tileBrushes = new Brush[nTiles, nSeens];

            int nSeen = (int)TSeen.Now;
            tileColors[(int)TVisTile.Clear, nSeen] = Color.FromArgb(255, 255, 226);
            tileColors[(int)TVisTile.OuterWall, nSeen] = Color.FromArgb(0, 80, 0);
            tileColors[(int)TVisTile.WallBW, nSeen] = Color.FromArgb(64, 0, 0);
            tileColors[(int)TVisTile.Wall, nSeen] = Color.FromArgb(0, 0, 0);
            tileColors[(int)TVisTile.Block, nSeen] = Color.FromArgb(255, 0, 0);
            tileColors[(int)TVisTile.BlockExit, nSeen] = Color.FromArgb(255, 64, 0);
            tileColors[(int)TVisTile.BlockBW, nSeen] = Color.FromArgb(192, 0, 0);
            tileColors[(int)TVisTile.Exit, nSeen] = Color.FromArgb(0, 255, 0);

            // Before is the Now colour moved 20% toward grey and Never 50%; Wall (0,0,0) becomes
            // (32,32,32) and (80,80,80).
            for (int tile = 0; tile < nTiles; tile++)
            {
                //STRANSKE
                tileColors[tile, (int)TSeen.Before] = MixColor(tileColors[tile, nSeen], Color.FromArgb(160, 160, 160), 0.2);

                //CRTNE
                tileColors[tile, (int)TSeen.Never] = MixColor(tileColors[tile, nSeen], Color.FromArgb(160, 160, 160), 0.5);
            }
            //Posebej nastavi stranske v temnejši sivi od tistih crtnih.
            tileColors[(int)TVisTile.WallBW, (int)TSeen.Never] = tileColors[(int)TVisTile.Wall, (int)TSeen.Never];
            tileColors[(int)TVisTile.BlockBW, (int)TSeen.Never] = tileColors[(int)TVisTile.Block, (int)TSeen.Never];

            // One brush per colour, kept for the life of the form.
            for (int tile = 0; tile < nTiles; tile++)
                for (int seen = 0; seen < nSeens; seen++)
                    tileBrushes[tile, seen] = new SolidBrush(tileColors[tile, seen]);
        }


        /// <summary>
        /// Draws one player state: tiles coloured by kind and visibility, an outline around the
        /// currently seen area, an arrow for the player's position and heading, and a dot when it
        /// carries a block.
        /// </summary>
        void Render(Graphics g, int cx, int cy, TPlayerState ps)
        {
            InitTileColorsAndBrushes();

            int w = ps.w;
            int h = ps.h;

            int hspace = 5;
            int vspace = 5;
            int borderWidth = 1;

            //izracunajmo velikost celice
            const int minTileSize = 5;
            const int maxTileSize = 25;
            // Largest square tile that fits w columns and h rows inside 5 px margins with 1 px
            // gaps. With cx=488, cy=656, w=20, h=30: (488-10-19)/20=22 and (656-10-29)/30=20, so
            // tiles are 20 px.
            int tileSize = Math.Min(
                (cx - 2 * hspace - (w - 1) * borderWidth) / w,
                (cy - 2 * vspace - (h - 1) * borderWidth) / h);
            // Below 5 px the gaps are dropped to win space, and the size never goes below 1 px.
            if (tileSize < minTileSize)
            {
                borderWidth = 0;
                tileSize = Math.Min(
                    (cx - 2 * hspace - (w - 1) * borderWidth) / w,
                    (cy - 2 * vspace - (h - 1) * borderWidth) / h);
                if (tileSize < 1)
                    tileSize = 1;    //ni moc, no :)
            }
            // Capped at 25 px so small mazes don't blow up.
            if (tileSize > maxTileSize)
                tileSize = maxTileSize;

            //zacetek celic v x in y
            int left = (cx - (w - 1) * borderWidth - w * tileSize) / 2;
            int top = (cy - (h - 1) * borderWidth - h * tileSize) / 2;

            //crtala bom crte za stranice
            Pen pen = new Pen(Color.FromArgb(255, 0, 255));

            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    TVisTile vis = ps.GetTile(x, y);
                    TSeen seen = ps.GetSeen(x, y);
                    Brush brush = tileBrushes[(int)vis, (int)seen];

                    // x1 and y1 sit one pixel before the tile, in the gap, so outlines drawn at
                    // x1/x2 and y1/y2 don't cover the fill, which starts at x1+1.
                    int x1 = left + x * (tileSize + borderWidth) - 1;
                    int x2 = x1 + tileSize + 1;

                    int y1 = top + y * (tileSize + borderWidth) - 1;
                    int y2 = y1 + tileSize + 1;

                    g.FillRectangle(brush, x1 + 1, y1 + 1, tileSize, tileSize);

                    /*Stene
                     * nisem nardil preko metode, ker imam barvanje
                     * malo čudno.
                     * 
                     * Barvanje in crte sem moral seveda upoštevati.
                     */

                    if (seen == TSeen.Now)
                    {

                        // An edge is drawn only where the neighbour is not currently seen, so
                        // together these lines outline the visible area rather than every tile.
                        if (ps.GetSeen(x - 1, y) != TSeen.Now) g.DrawLine(pen, x1, y1, x1, y2);
                        if (ps.GetSeen(x + 1, y) != TSeen.Now) g.DrawLine(pen, x2, y1, x2, y2);

                        if (ps.GetSeen(x, y - 1) != TSeen.Now) g.DrawLine(pen, x1, y1, x2, y1);
                        if (ps.GetSeen(x, y + 1) != TSeen.Now) g.DrawLine(pen, x1, y2, x2, y2);
                    }
                }

            pen.Dispose();

            // dir indexes TBoard.DX and DY; dir1 and dir2, (dir+1)%4 and (dir+3)%4, are the two
            // directions either side of it and spread the arrow's base.
            int dir = (int)ps.dir;
            int dir1 = (dir + 1) % 4;
            int dir2 = (dir + 3) % 4;

            // At least 5 px, so the arrow stays visible when tiles shrink to 1 px.
            int moveSize = Math.Max(tileSize, 5);

            float xp = left + ps.xp * (tileSize + borderWidth) + 0.5f * tileSize;
            float yp = top + ps.yp * (tileSize + borderWidth) + 0.5f * tileSize;

            // The tip lies half a moveSize ahead of the tile centre; the two base corners lie half
            // behind it and a quarter to either side.
            float h1x = xp + TBoard.DX[dir] * moveSize * 0.5f;
            float h1y = yp + TBoard.DY[dir] * moveSize * 0.5f;

            float h2x = xp - TBoard.DX[dir] * moveSize * 0.5f + TBoard.DX[dir1] * moveSize * 0.25f;
            float h2y = yp - TBoard.DY[dir] * moveSize * 0.5f + TBoard.DY[dir1] * moveSize * 0.25f;

            float h3x = xp - TBoard.DX[dir] * moveSize * 0.5f + TBoard.DX[dir2] * moveSize * 0.25f;
            float h3y = yp - TBoard.DY[dir] * moveSize * 0.5f + TBoard.DY[dir2] * moveSize * 0.25f;

            g.FillPolygon(Brushes.Black, new PointF[] {
                new PointF(h1x, h1y), new PointF(h2x, h2y), new PointF(h3x, h3y) });

            // A carried block is shown as a circle of radius moveSize/4 in the block colour.
            if (ps.carries)
            {
                float crad = moveSize * 0.25f;
                g.FillEllipse(tileBrushes[(int)TVisTile.Block, (int)TSeen.Now], xp - crad, yp - crad, 2 * crad, 2 * crad);
            }

        }

        private void pbGame_Paint(object sender, PaintEventArgs e)
        {
            // Drawn into the back buffer, which is reallocated only when the size changes, and
            // then copied to the screen in one step.
            int cx = pbGame.ClientRectangle.Width;
            int cy = pbGame.ClientRectangle.Height;

            Graphics graphics = null;


            if (bmOffscreen == null ||
                bmOffscreen.Width != cx || bmOffscreen.Height != cy)
            {
                if (bmOffscreen != null)
                    bmOffscreen.Dispose();
                bmOffscreen = new Bitmap(cx, cy);
            }

            graphics = Graphics.FromImage(bmOffscreen);


            //pocisti
            graphics.FillRectangle(Brushes.White, 0, 0, cx, cy);

            // With no selection but a non-empty list the first state is drawn; row indexes match
            // gameLog.states one to one.
            int lbIndex = lbGameLog.SelectedIndex;
            if (lbIndex < 0 && lbGameLog.Items.Count > 0)
                lbIndex = 0;

            if (lbIndex >= 0 && gameLog != null)
            {
                try
                {
                    // Render errors are logged and skipped, so the frame shows only the white
                    // background.
                    Render(graphics, cx, cy, gameLog.states[lbIndex]);
                }
                catch (Exception exc)
                {
                    //preskoci morebitne transientne napake (sprememba labirinta, npr.)
                    System.Diagnostics.Debug.WriteLine(exc.ToString());
                }
            }

            e.Graphics.DrawImageUnscaled(bmOffscreen, 0, 0);

            graphics.Dispose();

        }


        private void lbGameLog_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each selection change redraws, which is how playback and new moves reach the screen.
            RepaintGame();
        }

        /// <summary>
        /// isAutoRun drives both file playback here and, through timerNet_Tick, move requests to
        /// the live player.
        /// </summary>
        bool isAutoRun = false;

        /// <summary>
        /// Delay between automatic steps; timerAutorun ticks every 50 ms but steps only once this
        /// much time has passed, so about one row per 300 ms.
        /// </summary>
        int msPerMove = 300;
        DateTime tmNextMove;

        private void btnPlay_Click(object sender, EventArgs e)
        {
            // tmNextMove set to now makes the first step happen on the next tick.
            isAutoRun = true;

            tmNextMove = DateTime.Now;
            timerAutorun.Enabled = true;
        }

        private void btnPause_Click(object sender, EventArgs e)
        {
            // Also stops timerNet_Tick from asking the live player for more moves.
            isAutoRun = false;

            timerAutorun.Enabled = false;
        }

        private void timerAutorun_Tick(object sender, EventArgs e)
        {
            // An empty list has nothing to play, and the timer keeps running.
            if (lbGameLog.Items.Count <= 0)
                return;

            if (!isAutoRun)
                timerAutorun.Enabled = false;   //race (primer: play se dvakrat ponovi), ampak ok, moramo se braniti
            else
            {

                DateTime now = DateTime.Now;
                if (now.Ticks >= tmNextMove.Ticks)
                {

                    tmNextMove = now.AddMilliseconds(msPerMove);

                    // Only a loaded log is advanced here; a live game advances through
                    // timerNet_Tick instead.
                    if (gameLogFromFile != null)
                    {
                        int pos = lbGameLog.SelectedIndex;
                        if (pos < 0)
                            pos = 0;
                        else
                            pos++;
                        // Past the last row the timer stops, but isAutoRun stays set.
                        if (pos >= lbGameLog.Items.Count)
                        {
                            timerAutorun.Enabled = false;
                        }
                        else
                            lbGameLog.SelectedIndex = pos;
                    }
                }
            }
        }

        //Od tod se bere relevantni gameLog.

        TGameLog gameLogFromFile = null;

        /// <summary>
        /// In replay it selects the next row and stops at the last; in a live game it sets
        /// playOneStepFlag so timerNet_Tick requests exactly one move.
        /// </summary>
        private void btnStep_Click(object sender, EventArgs e)
        {
            if (gameLogFromFile != null)
            {
                if (lbGameLog.Items.Count <= 0)
                    return;
                int pos = lbGameLog.SelectedIndex;
                if (pos < 0)
                    pos = 0;
                else
                    pos++;
                if (pos < lbGameLog.Items.Count)
                    lbGameLog.SelectedIndex = pos;
            }
            else
                playOneStepFlag = true;
        }


        private void btnSelectPort_Click(object sender, EventArgs e)
        {
            // ShowForm returns false on cancel, and an unchanged port keeps the current listener.
            PortForm portForm = new PortForm();
            int newPort = curPort;
            if (!portForm.ShowForm(this, ref newPort))
                return;

            if (newPort == curPort)
                return;

            int oldPort = curPort;
            curPort = newPort;

            try
            {
                // On failure the old port is restored and its listener reopened.
                InitSrvSocket();
            }
            catch (Exception exc)
            {
                // A port out of range or in use: the server goes back to the old one.
                ErrorBox(exc.ToString());
                curPort = oldPort;
                InitSrvSocket();
            }
        }


        /// <summary>
        /// Port the listener is bound to; labCurPort shows it.
        /// </summary>
        int curPort;


        private void btnDisconnect_Click(object sender, EventArgs e)
        {
            // ADIJO goes out on the old instance, while a copy in NotConnected replaces it at
            // once, so the form stops driving that player and a new one can be accepted while the
            // old socket closes.
            if (playerConn != null && playerConn.state != TConnState.NotConnected)
            {
                playerConn.Disconnect();
                playerConn = new TPlayerConn(playerConn);
            }
        }


        void InitSrvSocket()
        {
            // Closing the old listener ends its pending BeginAccept with ObjectDisposedException,
            // which OnAsyncAccept treats as the signal to stop.
            if (srvSocket != null)
            {
                try
                {
                    srvSocket.Close();
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Debug.WriteLine(exc.ToString());
                }
                srvSocket = null;
            }

            // Listens on every local address with a backlog of 10 and accepts asynchronously, so
            // the UI thread never waits for a client.
            System.Net.IPEndPoint localEP = new System.Net.IPEndPoint(System.Net.IPAddress.Any, curPort);
            srvSocket = new System.Net.Sockets.Socket(localEP.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            srvSocket.Blocking = false;
            srvSocket.Bind(localEP);
            srvSocket.Listen(10);

            labCurPort.Text = String.Format("Poslušam na portu {0}.", curPort);

            srvSocket.BeginAccept(new AsyncCallback(OnAsyncAccept), srvSocket);

            timerNet.Enabled = true;
        }

        /// <summary>
        /// Accept completion callback, which may run off the UI thread; it takes one player and
        /// rearms the accept on the same listener.
        /// </summary>
        public void OnAsyncAccept(IAsyncResult ar)
        {
            System.Diagnostics.Debug.Write("OnAsyncAccept");

            System.Net.Sockets.Socket listener = (System.Net.Sockets.Socket)ar.AsyncState;
            System.Net.Sockets.Socket sock = null;
            try
            {
                sock = listener.EndAccept(ar);
            }
            catch (ObjectDisposedException)
            {
                // InitSrvSocket closed this listener and has already armed the new one.
                return;
            }
            catch (ArgumentException exc)
            {
                sock = null;
                System.Diagnostics.Debug.WriteLine(exc.ToString());
            }

            if (sock != null)
            {
                // Only one player at a time: while the current connection is not NotConnected, a
                // newcomer's socket is closed at once.
                if (playerConn == null)
                    playerConn = new TPlayerConn();

                if (playerConn.state != TConnState.NotConnected)
                {
                    sock.Close();
                }
                else
                {
                    // The copy carries the last name, board and log, so a reconnecting player
                    // rejoins the same game view before the handshake starts.
                    playerConn = new TPlayerConn(playerConn);
                    playerConn.OnConnect(sock);
                }
            }

            listener.BeginAccept(new AsyncCallback(OnAsyncAccept), listener);
        }

        void ProcessStartGame()
        {
            // A running game is ended first; EndGame only starts the send, so the state is now
            // SendKonec, the check below returns and startGameFlag stays set until a later tick
            // finds OutsideGame.
            if (playerConn.state == TConnState.InGame)
                playerConn.EndGame(TMoveResult.Ok, "streznik bi rad zacel novo igro");

            if (playerConn.state != TConnState.OutsideGame)
                return;

            // A started game replaces any replay, so the gameLog property now returns the
            // connection's log.
            gameLogFromFile = null;

            playerConn.StartGame(board);
            startGameFlag = false;

            RepaintGame();

            // A new game has no question outstanding.
            moveWaitFlag = false;
        }

        void ProcessMove()
        {
            //Preberi podatke in potegni premik.
            //Dodaj novo stanje v seznam.
            //Poglej konec igre in vse to se.

            if (playerConn.state != TConnState.InGame)
                return;

            // Waits until OnRecvLine has parsed a QVR answer and the state is back to InGame.
            if (!playerConn.moveReceived)
                return;

            TMove move = playerConn.lastMove;
            TMoveResult mresult;
            string verdict;
            playerConn.gameLog.ApplyMove(move, out mresult, out verdict);
            moveWaitFlag = false;

            // After the first move there are two states, so pos is 1; if the list has exactly one
            // row the new row "1. ..." is appended, otherwise the list is rebuilt from scratch.
            int pos = playerConn.gameLog.states.Count - 1;
            if (lbGameLog.Items.Count == pos)
                lbGameLog.Items.Add(String.Format("{0}. {1}", pos, playerConn.gameLog.states[pos].GetListBoxString()));
            else
                RebuildLbGameLog();

            lbGameLog.SelectedIndex = pos;

            // At game over automatic play stops and the player gets KONEC_IGRE with the result and
            // verdict returned by ApplyMove.
            if (playerConn.gameLog.IsGameOver())
            {
                //Poleg koncanja zaustavi tudi igranje.
                if (isAutoRun)
                    isAutoRun = false;
                playerConn.EndGame(mresult, verdict);
            }
        }

        void ProcessPlayGame()
        {
            // An idle connection gets a new game queued first; the check below then returns until
            // the game is running.
            if (playerConn.state == TConnState.OutsideGame)
            {
                startGameFlag = true;
            }

            if (playerConn.state != TConnState.InGame)
                return;

            if (moveWaitFlag)
                ProcessMove();

            // Sends the next question unless the game is over; the state goes to SendQV, so the
            // next tick waits in ProcessMove.
            if (!playerConn.gameLog.IsGameOver())
            {
                playerConn.SendQV();
                moveWaitFlag = true;
            }

            // Cleared only once InGame is reached, so a single step asked for during the start
            // handshake is not lost.
            playOneStepFlag = false;

        }

        void RefreshControls()
        {
            string status = "(ni povezave)";
            // The player name is quoted only while a connection exists.
            if (playerConn != null)
            {
                status = "";
                if (playerConn.name != null && playerConn.state != TConnState.NotConnected)
                    status = "\"" + playerConn.name + "\" ";
                status += playerConn.GetStatus();
            }
            labCurPlayerName.Text = status;
        }

        bool playOneStepFlag = false;

        /// <summary>
        /// Runs every 50 ms on the UI thread: refresh the status, start a queued game, then either
        /// wait for the pending answer or, when playing or stepping, ask for the next move.
        /// </summary>
        private void timerNet_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            TimeSpan timeSinceLast = now.Subtract(lastAcceptTime);
            if (timeSinceLast.TotalSeconds >= 1)
                lastAcceptTime = now;

            RefreshControls();

            //1. Zacni novo igro.
            if (startGameFlag)
                ProcessStartGame();

            //2. Cakaj na odgovor (premik) od tistega.
            if (moveWaitFlag)
                ProcessMove();
            else
            {

                //3. Prosi za nov premik.
                if (isAutoRun || playOneStepFlag)
                    ProcessPlayGame();
            }
        }


        private void btnSaveLog_Click(object sender, EventArgs e)
        {
            // Presets the save dialog with the last log path.
            string fn = fnCurLog;
            if (fn != null && fn.Length > 0)
            {
                dlgSave.InitialDirectory = Path.GetDirectoryName(fn);
                dlgSave.FileName = Path.GetFileName(fn);
            }

            if (dlgSave.ShowDialog(this) != DialogResult.OK)
                return;
            try
            {
                string new_fn = dlgSave.FileName;

                //trenunta igra, igralna plosca
                TGameLog gameLog_ = gameLog;
                // Saves the current log, live or replayed, when there is one; otherwise just the
                // board, so a board can be saved before any game exists.
                if (gameLog_ != null)
                {
                    gameLog_.Save(new_fn);
                    fnCurLog = new_fn;
                }
                else
                {
                    TBoard board_ = board;
                    if (board_ != null)
                    {
                        board_.Save(new_fn);
                        fnCurBoard = new_fn;
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorBox(exc.ToString());
            }
        }

        private void pbGame_Resize(object sender, EventArgs e)
        {
            // Forces an immediate repaint so Render recomputes the tile size for the new size.
            pbGame.Invalidate();
            pbGame.Refresh();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: creates and places the controls, wires every handler, enables timerNet
        /// at 50 ms and leaves timerAutorun off until Play.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new Label();
            this.labFnCurBoard = new Label();
            this.btnOpenBoard = new Button();
            this.labCurPlayerName = new Label();
            this.label3 = new Label();
            this.labCurPort = new Label();
            this.btnSelectPort = new Button();
            this.lbGameLog = new ListBox();
            this.label2 = new Label();
            this.btnSaveLog = new Button();
            this.btnLoadLog = new Button();
            this.btnNewGame = new Button();
            this.btnStep = new Button();
            this.btnPlay = new Button();
            this.pbGame = new PictureBox();
            this.btnDisconnect = new Button();
            this.dlgOpenLab = new OpenFileDialog();
            this.timerAutorun = new Timer(this.components);
            this.btnPause = new Button();
            this.timerNet = new Timer(this.components);
            this.dlgSave = new SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pbGame)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(46, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Labirint:";
            // 
            // labFnCurBoard
            // 
            this.labFnCurBoard.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labFnCurBoard.Location = new Point(64, 8);
            this.labFnCurBoard.Name = "labFnCurBoard";
            this.labFnCurBoard.Size = new Size(538, 16);
            this.labFnCurBoard.TabIndex = 1;
            this.labFnCurBoard.Text = "-";
            // 
            // btnOpenBoard
            // 
            this.btnOpenBoard.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOpenBoard.Location = new Point(610, 8);
            this.btnOpenBoard.Name = "btnOpenBoard";
            this.btnOpenBoard.Size = new Size(128, 24);
            this.btnOpenBoard.TabIndex = 2;
            this.btnOpenBoard.Text = "Naloži nov labirint...";
            this.btnOpenBoard.UseVisualStyleBackColor = true;
            this.btnOpenBoard.Click += new EventHandler(this.btnOpenBoard_Click);
            // 
            // labCurPlayerName
            // 
            this.labCurPlayerName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labCurPlayerName.Location = new Point(64, 40);
            this.labCurPlayerName.Name = "labCurPlayerName";
            this.labCurPlayerName.Size = new Size(376, 16);
            this.labCurPlayerName.TabIndex = 4;
            this.labCurPlayerName.Text = "-";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(8, 40);
            this.label3.Name = "label3";
            this.label3.Size = new Size(44, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Igralec:";
            // 
            // labCurPort
            // 
            this.labCurPort.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labCurPort.Location = new Point(8, 24);
            this.labCurPort.Name = "labCurPort";
            this.labCurPort.Size = new Size(594, 16);
            this.labCurPort.TabIndex = 6;
            this.labCurPort.Text = "-";
            // 
            // btnSelectPort
            // 
            this.btnSelectPort.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSelectPort.Location = new Point(610, 40);
            this.btnSelectPort.Name = "btnSelectPort";
            this.btnSelectPort.Size = new Size(128, 24);
            this.btnSelectPort.TabIndex = 7;
            this.btnSelectPort.Text = "Izberi drug port...";
            this.btnSelectPort.UseVisualStyleBackColor = true;
            this.btnSelectPort.Click += new EventHandler(this.btnSelectPort_Click);
            // 
            // lbGameLog
            // 
            this.lbGameLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.lbGameLog.FormattingEnabled = true;
            this.lbGameLog.HorizontalScrollbar = true;
            this.lbGameLog.Location = new Point(8, 80);
            this.lbGameLog.Name = "lbGameLog";
            this.lbGameLog.Size = new Size(232, 550);
            this.lbGameLog.TabIndex = 8;
            this.lbGameLog.SelectedIndexChanged += new EventHandler(this.lbGameLog_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(8, 64);
            this.label2.Name = "label2";
            this.label2.Size = new Size(76, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Trenutna igra:";
            // 
            // btnSaveLog
            // 
            this.btnSaveLog.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnSaveLog.Location = new Point(8, 640);
            this.btnSaveLog.Name = "btnSaveLog";
            this.btnSaveLog.Size = new Size(72, 24);
            this.btnSaveLog.TabIndex = 10;
            this.btnSaveLog.Text = "Shrani...";
            this.btnSaveLog.UseVisualStyleBackColor = true;
            this.btnSaveLog.Click += new EventHandler(this.btnSaveLog_Click);
            // 
            // btnLoadLog
            // 
            this.btnLoadLog.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnLoadLog.Location = new Point(88, 640);
            this.btnLoadLog.Name = "btnLoadLog";
            this.btnLoadLog.Size = new Size(72, 24);
            this.btnLoadLog.TabIndex = 11;
            this.btnLoadLog.Text = "Naloži...";
            this.btnLoadLog.UseVisualStyleBackColor = true;
            this.btnLoadLog.Click += new EventHandler(this.btnLoadLog_Click);
            // 
            // btnNewGame
            // 
            this.btnNewGame.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnNewGame.Location = new Point(72, 672);
            this.btnNewGame.Name = "btnNewGame";
            this.btnNewGame.Size = new Size(72, 24);
            this.btnNewGame.TabIndex = 12;
            this.btnNewGame.Text = "Začni novo";
            this.btnNewGame.UseVisualStyleBackColor = true;
            this.btnNewGame.Click += new EventHandler(this.btnNewGame_Click);
            // 
            // btnStep
            // 
            this.btnStep.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnStep.Location = new Point(8, 672);
            this.btnStep.Name = "btnStep";
            this.btnStep.Size = new Size(56, 24);
            this.btnStep.TabIndex = 13;
            this.btnStep.Text = "En korak";
            this.btnStep.UseVisualStyleBackColor = true;
            this.btnStep.Click += new EventHandler(this.btnStep_Click);
            // 
            // btnPlay
            // 
            this.btnPlay.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnPlay.Location = new Point(8, 704);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new Size(88, 24);
            this.btnPlay.TabIndex = 14;
            this.btnPlay.Text = "Igraj do konca";
            this.btnPlay.UseVisualStyleBackColor = true;
            this.btnPlay.Click += new EventHandler(this.btnPlay_Click);
            // 
            // pbGame
            // 
            this.pbGame.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pbGame.Location = new Point(248, 72);
            this.pbGame.Name = "pbGame";
            this.pbGame.Size = new Size(488, 656);
            this.pbGame.TabIndex = 15;
            this.pbGame.TabStop = false;
            this.pbGame.Resize += new EventHandler(this.pbGame_Resize);
            this.pbGame.Paint += new PaintEventHandler(this.pbGame_Paint);
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnDisconnect.Location = new Point(472, 40);
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.Size = new Size(128, 24);
            this.btnDisconnect.TabIndex = 16;
            this.btnDisconnect.Text = "Odklopi igralca";
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new EventHandler(this.btnDisconnect_Click);
            // 
            // dlgOpenLab
            // 
            this.dlgOpenLab.Filter = "Tekstovne datoteke (*.txt)|*.txt|Vse datoteke (*.*)|*.*";
            this.dlgOpenLab.Title = "Odpiranje labirinta";
            // 
            // timerAutorun
            // 
            this.timerAutorun.Interval = 50;
            this.timerAutorun.Tick += new EventHandler(this.timerAutorun_Tick);
            // 
            // btnPause
            // 
            this.btnPause.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnPause.Location = new Point(104, 704);
            this.btnPause.Name = "btnPause";
            this.btnPause.Size = new Size(88, 24);
            this.btnPause.TabIndex = 17;
            this.btnPause.Text = "Ustavi igro";
            this.btnPause.UseVisualStyleBackColor = true;
            this.btnPause.Click += new EventHandler(this.btnPause_Click);
            // 
            // timerNet
            // 
            this.timerNet.Enabled = true;
            this.timerNet.Interval = 50;
            this.timerNet.Tick += new EventHandler(this.timerNet_Tick);
            // 
            // dlgSave
            // 
            this.dlgSave.DefaultExt = "txt";
            this.dlgSave.Filter = "Tekstovne datoteke (*.txt)|*.txt|Vse datoteke (*.*)|*.*";
            this.dlgSave.Title = "Shranjevanje igre";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(744, 733);
            this.Controls.Add(this.btnPause);
            this.Controls.Add(this.btnDisconnect);
            this.Controls.Add(this.pbGame);
            this.Controls.Add(this.btnPlay);
            this.Controls.Add(this.btnStep);
            this.Controls.Add(this.btnNewGame);
            this.Controls.Add(this.btnLoadLog);
            this.Controls.Add(this.btnSaveLog);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lbGameLog);
            this.Controls.Add(this.btnSelectPort);
            this.Controls.Add(this.labCurPort);
            this.Controls.Add(this.labCurPlayerName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnOpenBoard);
            this.Controls.Add(this.labFnCurBoard);
            this.Controls.Add(this.label1);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Robot v labirintu";
            ((System.ComponentModel.ISupportInitialize)(this.pbGame)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
