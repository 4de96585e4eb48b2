// Stand-in for the PathologicalGames pooling plug-in: the scripts only name its namespace.
namespace PathologicalGames { }
