using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// One snake, the player's or a bot: a head and body segments built from SnakeTrailPrefab under
/// this object, in the map's units. The head goes forward, the body trails it, food makes it
/// grow, and touching another snake turns it into food.
/// </summary>
public class Snake : MonoBehaviour
{
    public GameObject Head;
    public int energy;
    public string nickname;
    public bool isBot;
    public Color SelectColor;

    float speed = 300f;   // map units per second
    float spacing = 20f;  // distance between segments
    float reach = 30f;    // how near the head eats food and touches another snake
    List<Transform> Body = new List<Transform>();
    bool dead;

    public void CreatBody(int energy, Vector3 position)
    {
        this.energy = energy;
        SelectColor = GameManager.ColorArray[Random.Range(0, GameManager.ColorArray.Length)];

        Head = AddSegment(position);
        Head.transform.rotation = Quaternion.LookRotation(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0), new Vector3(0f, 0f, -1f));
        Grow();
    }

    GameObject AddSegment(Vector3 position)
    {
        GameObject go = Instantiate(GameManager.SnakeTrailPrefab);
        go.transform.SetParent(transform);
        go.transform.localScale = new Vector3(1, 1, 1);
        go.transform.localPosition = position;
        go.transform.GetChild(0).GetComponent<Image>().color = SelectColor;
        return go;
    }

    // The more energy, the more segments; a new one starts at the tail.
    void Grow()
    {
        while (Body.Count < 5 + energy / 10)
        {
            Transform tail = Body.Count > 0 ? Body[Body.Count - 1] : Head.transform;
            Body.Add(AddSegment(tail.localPosition).transform);
        }
    }

    void Update()
    {
        if (dead) return;

        Transform FoodCont = GameManager.FoodCont_s.transform;
        if (isBot)
        {
            Transform nearest = null;
            for (int i = 0; i < FoodCont.childCount; i++)
            {
                Transform food = FoodCont.GetChild(i);
                if (nearest == null || Vector3.Distance(food.localPosition, Head.transform.localPosition) < Vector3.Distance(nearest.localPosition, Head.transform.localPosition)) nearest = food;
            }
            if (nearest != null)
            {
                var toFood = Quaternion.LookRotation(nearest.localPosition - Head.transform.localPosition, new Vector3(0f, 0f, -1f));
                Head.transform.rotation = Quaternion.Slerp(Head.transform.rotation, toFood, Time.deltaTime * 5);
            }
        }

        Head.transform.localPosition += Head.transform.forward * speed * Time.deltaTime;
        Transform before = Head.transform;
        foreach (Transform t in Body)
        {
            Vector3 gap = before.localPosition - t.localPosition;
            if (gap.magnitude > spacing) t.localPosition = before.localPosition - gap.normalized * spacing;
            before = t;
        }

        for (int i = 0; i < FoodCont.childCount; i++)
        {
            Transform food = FoodCont.GetChild(i);
            if (food.gameObject.activeSelf && Vector3.Distance(food.localPosition, Head.transform.localPosition) < reach)
            {
                food.gameObject.SetActive(false);
                Destroy(food.gameObject);
                energy++;
                GameManager.FoodCount--;
                while (GameManager.FoodCount < GameManager.MaxFoodCount) GameManager.FoodAdd();
            }
        }
        Grow();

        foreach (Snake other in FindObjectsOfType<Snake>())
        {
            if (other == this || other.dead) continue;
            for (int i = 0; i < other.transform.childCount; i++)
            {
                if (Vector3.Distance(other.transform.GetChild(i).localPosition, Head.transform.localPosition) < reach)
                {
                    Die();
                    return;
                }
            }
        }
    }

    // Each segment becomes food where it lay; a bot is replaced, the player's death ends the round.
    void Die()
    {
        dead = true;
        foreach (Transform t in Body) GameManager.FoodAdd(t.localPosition);
        Destroy(gameObject);

        if (isBot) GameManager.Instance.AddBot();
        else GameManager.Instance.GameOver(energy * 7 + 10);
    }
}
