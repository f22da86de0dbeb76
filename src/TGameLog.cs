/*
 * Records one game as a board plus a list of player states, starting with the board's start
 * position and adding one state per move. ApplyMove clones the last state and applies the move to
 * the clone. Save writes the board, one Move line per real move and a final Won or Error line. The
 * file constructor reads that back by parsing the board and replaying the Move lines.
 */
using System;
using System.Collections.Generic;
using System.IO;

class TGameLog {
  internal TBoard board;
  internal List<TPlayerState> states;
  internal string playerName;

  /// <summary>
  /// Counts the states that currently hold arrays.
  /// </summary>
  protected int nStatesWithArr; //upoštevamo samo tiste, ki imajo arr
  /// <summary>
  /// Estimated bytes per such state. For example, w=10, h=8 and vis=2 give 14*12*8 = 1344.
  /// </summary>
  protected int cbPerStateWithArr;

  //Used for client:
  internal bool IsGameOver() {
    if (states == null) return false;
    if (states.Count == 0) return false;
    TPlayerState ps = states[states.Count - 1];
    // Any result other than Ok, either Error or Won, ends the game.
    if (ps.lastMoveResult != TMoveResult.Ok) return true; //error ali won
    return false;
  }

  private void InitFromBoard(TBoard board_) {
    TPlayerState initState;

    board = board_;
    playerName = "?";

    cbPerStateWithArr = (board.w + board.vis * 2) * (board.h + board.vis * 2) * 8; //8 tileov za playerja in nevidne ovire
    nStatesWithArr = 0;

    states = new List<TPlayerState>();
    initState = new TPlayerState(board, board.xStart, board.yStart, board.dirStart);
    states.Add(initState);
    nStatesWithArr++;
  }

  internal TGameLog(TBoard board_) { //Used for server for a new game
    InitFromBoard(board_);
  }

  internal void Save(string fileName) {
    StreamWriter f = new StreamWriter(fileName, false);
    Save(f);
    f.Close();
  }

  internal void Save(StreamWriter f) {
    string txtMove;

    board.Save(f);
    f.WriteLine("PlayerName {0}", playerName);
    for (int i = 0; i < states.Count; i++) {
      TPlayerState st = states[i];
      // States whose move is Nothing, such as the initial one, write no line.
      txtMove = ""; //če je ostal "", gremo na naslednjo potezo
      if (st.lastMove == TMove.Forward) txtMove = "Forward";
      else
      if (st.lastMove == TMove.TurnLeft) txtMove = "TurnLeft";
      else
      if (st.lastMove == TMove.TurnRight) txtMove = "TurnRight";
      else
      if (st.lastMove == TMove.UTurn) txtMove = "UTurn";
      else
      if (st.lastMove == TMove.Drop) txtMove = "Drop";
      else
      if (st.lastMove == TMove.PickUp) txtMove = "PickUp";

      if (txtMove == "") continue;
      f.WriteLine("Move {0}", txtMove);
    }
    // Only the last state's result is saved, because it decides how the game ended.
    if (states.Count > 0) {
      TPlayerState last = states[states.Count - 1];
      TMoveResult mr = last.lastMoveResult;
      if (mr == TMoveResult.Won)
        f.WriteLine("Won {0}", last.lastErrDesc);
      else
      if (mr == TMoveResult.Error)
        f.WriteLine("Error {0}", last.lastErrDesc);
    } 
  }

  internal TGameLog(string fileName) {
    string s, txt;
    string[] arr;
    TBoard board;
    List<TMove> moves = new List<TMove>();
    StreamReader f = new StreamReader(fileName);

    try {
      board = new TBoard(f);
      InitFromBoard(board);

      playerName = "?";
      while (true) {
        s = f.ReadLine();
        // An empty line or end of file ends parsing, so anything after a blank line is ignored.
        if (s == null || s.Length == 0) break;
        arr = s.Split(' ');
        if (arr.Length <= 0) continue;
        txt = arr[0].ToLower();
        if (txt == "PlayerName".ToLower()) {
          // Takes everything after the keyword, so names containing spaces are kept whole.
          playerName = s.Substring(txt.Length).Trim(); //odstranimo "PlayerName"
          continue;
        }

        if (txt != "Move".ToLower()) continue;
        txt = arr[1].ToLower();

        TMove mv = TMove.Nothing;
        if (txt == "TurnLeft".ToLower()) mv = TMove.TurnLeft;
        if (txt == "TurnRight".ToLower()) mv = TMove.TurnRight;
        if (txt == "UTurn".ToLower()) mv = TMove.UTurn;
        if (txt == "Drop".ToLower()) mv = TMove.Drop;
        if (txt == "PickUp".ToLower()) mv = TMove.PickUp;
        if (txt == "Forward".ToLower()) mv = TMove.Forward;
        // Unrecognised move names are skipped without error.
        if (mv != TMove.Nothing) moves.Add(mv);
      }
    } finally {
      f.Close();
    }

    TMoveResult mr;
    string errDesc;

    // Moves are replayed after the file is closed. Per-move results are discarded, but the last
    // state keeps any Error or Won.
    for (int i = 0; i < moves.Count; i++) {
      ApplyMove(moves[i], out mr, out errDesc);
    }
  }

  internal void GetDataForNextMove(out bool carries, out List<TSeenTile> seenNow) {
    TPlayerState st = Last;
    carries = st.carries;
    seenNow = st.seenNow;
  }

  protected void ClearSomeArrays() {
    int cntWithArr = 0;
    for (int i = 0; i < states.Count; i++) {
      // The first and last states always keep their arrays.
      if (i == 0 || i == states.Count - 1) continue; //s prvega in zadnjega moveja ne znižujemo 

      TPlayerState st = states[i];
      if (!st.HasArrays()) continue;
      // Among the middle states that still have arrays, every second one is cleared. With four
      // such states, the 2nd and 4th lose theirs, so the count roughly halves per call.
      cntWithArr = (cntWithArr + 1) % 2;
      if (cntWithArr == 0) {
        st.ClrArrays();
        nStatesWithArr--;
      }
    } //for i (po stanjih)
  } //ClearSomeArrays

  internal void ApplyMove(TMove move, out TMoveResult mr, out string errDesc) {
    // Cloning leaves earlier states unchanged, so each list entry remains a snapshot after its own
    // move.
    TPlayerState newState = Last.Clone();
    newState.ApplyMove(move, out mr, out errDesc);
    states.Add(newState);
    nStatesWithArr++;
  }

  internal TPlayerState Last { get { return states[states.Count - 1]; } }
}
