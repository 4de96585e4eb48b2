// Stand-in for the Google Play Games leaderboard: posted scores are kept here for this run.
using System;
using System.Collections.Generic;
using System.Linq;

public class GPGS
{
    public static GPGS Instance = new GPGS();
    public List<int> scores = new List<int>();

    public void ScorePost(int score) { scores.Add(score); }

    public void ShowLeaderboard()
    {
        Console.WriteLine("leaderboard: " + string.Join(", ", scores.OrderByDescending(s => s)));
    }
}
