// The SQLite helper library is written in one namespace; callers also spell it SQLiteManager.SQLite.X
// or use its classes after importing only Zentanor.CodeBlocks.
global using SQLiteManager = Zentanor.CodeBlocks.SQLiteManager;
global using Zentanor.CodeBlocks.SQLiteManager;
