/// <summary>
/// Enumerations shared by the game: tile kinds for client, board and display, moves, move results,
/// facing directions and visibility states.
/// </summary>
enum TClientTile { 
  Clear,
  Exit,
  BlockOrWall,
  OuterWall
}

enum TMove { 
  Nothing,
  Forward, 
  TurnLeft,
  TurnRight,
  UTurn,
  PickUp, 
  Drop 
}

enum TMoveResult { 
  Ok, 
  Error, 
  Won 
}

enum TDir { 
  Right,
  Up,
  Left, 
  Down 
}

enum TSeen { 
  Never, 
  Before, 
  Now 
}

enum TTile {
  Clear, 
  Exit, 
  Block, 
  BlockExit, 
  Wall
}

enum TVisTile {
  Clear,
  Exit,
  Block,
  BlockExit,
  Wall,
  BlockBW,
  WallBW,
  OuterWall,
  Max
}
