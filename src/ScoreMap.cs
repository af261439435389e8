/*
 * Serializable record holding one entry's rank, name and float score.
 */
using UnityEngine;

[System.Serializable]
public class ScoreMap{

    #region local memebers
    public int ranking;
    public string name;
    public float score;
    #endregion
}
