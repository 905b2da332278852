// Stands in for the PoolManager plug-in: src only imports its namespace.
namespace PathologicalGames { }
