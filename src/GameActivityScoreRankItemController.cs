/*
 * Fills one row of a score ranking with the rank, player name and score, turning the two numbers
 * into text.
 */
using UnityEngine;

public class GameActivityScoreRankItemController : MonoBehaviour
{
    [AutoBind]
    public UILabel playerNameLabel;
    [AutoBind]
    public UILabel rankLabel;
    [AutoBind]
    public UILabel scoreLabel;


    public void InitRankItem(int _rank, string _playerName, int _score)
    {
        rankLabel.text = _rank.ToString();
        playerNameLabel.text = _playerName;
        scoreLabel.text = _score.ToString();

    }
    void Start()
    {

    }


    void Update()
    {

    }
}
