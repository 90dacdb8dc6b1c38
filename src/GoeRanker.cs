/*
 * Holds the labels and sprites that show one ranking row's name, score and rank.
 */
using UnityEngine;

public class GoeRanker : MonoBehaviour {
    public UILabel RankerNameLabel;
    public UILabel ScoreLabel;
    public UILabel RankLabel;

    public UISprite BG;
    public UISprite RankIcon;
}
