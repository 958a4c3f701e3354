/*
 * Serializable score list whose rows hold only a name and score.
 */
using System;

[Serializable]
public class ScoreData
{
    public ScoreDataRow[] scores;
}

[Serializable]
public class ScoreDataRow
{
    public string name;
    public int score;
}
