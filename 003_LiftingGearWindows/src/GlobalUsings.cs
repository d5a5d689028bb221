global using SQLiteManager = Zentanor.CodeBlocks.SQLiteManager;
global using Zentanor.CodeBlocks.SQLiteManager;
