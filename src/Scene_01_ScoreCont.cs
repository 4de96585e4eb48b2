/*
 * Keeps an eight-row leaderboard current: on enable, and then about every two seconds, it ranks
 * every active Snake by energy and writes rank, nickname, score and a faded color into child text
 * rows.
 */
using UnityEngine;
using PathologicalGames; // SpawnPool
using UnityEngine.UI;
using System.Linq;

public class Scene_01_ScoreCont : MonoBehaviour {

    /// <summary>
    /// Reset to 0 rather than reduced by the interval, so leftover time beyond two seconds is
    /// dropped.
    /// </summary>
    float time;// 카운터
    float refreshInterval = 2f; //적용값.

    public Scene_01_ScoreCont()
    {
    }

    void OnEnable()
    {
        TableRefresh();
    }
    void Update()
    {
        time += Time.deltaTime;
        if (time > refreshInterval)
        {
            TableRefresh();
            time = 0;

        }
    }

    void TableRefresh() {
        // Sorted by descending energy; FindObjectsOfType returns only active objects.
        Snake[] items = GameObject.FindObjectsOfType<Snake>().OrderBy(snake=>-snake.energy).ToArray();


        // Child 1 holds the name column and child 0 the score column, each needing at least eight
        // Text rows.
        for (int i = 0; i < 8; i++)
        {
            if (items.Count() > i)
            {
                transform.GetChild(1).GetChild(i).GetComponent<Text>().text = "     " + (i + 1) + ". " + items[i].nickname;
                // The shown score is energy*7+10; for example, energy 40 shows 290.
                transform.GetChild(0).GetChild(i).GetComponent<Text>().text = (items[i].energy * 7 + 10) + "     ";
                // Subtracting 0.4 alpha fades the snake's color; for example, alpha 1 becomes 0.6.
                transform.GetChild(0).GetChild(i).GetComponent<Text>().color = items[i].SelectColor - new Color(0,0,0,0.4f);
                transform.GetChild(1).GetChild(i).GetComponent<Text>().color = items[i].SelectColor - new Color(0, 0, 0, 0.4f);
            }
            else
            {
                // Rows beyond the number of snakes are blanked, so names from an earlier refresh
                // don't linger.
                transform.GetChild(1).GetChild(i).GetComponent<Text>().text = string.Empty;
                transform.GetChild(0).GetChild(i).GetComponent<Text>().text = string.Empty;
            }

        }
    }


}
