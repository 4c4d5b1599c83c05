/*
 * Keeps the on-screen population count and decides the outcome. A repeating SlowUpdate grows the
 * count and shows it, the game is lost once the count passes 11 billion, and three Win calls end
 * the game as won. Message keeps its own text on screen for 4 s before the count resumes.
 */
using UnityEngine;
using TMPro;

public class PopulationCounter : MonoBehaviour
{
    public TextMeshProUGUI counter;

    long population;
    float ratePerSecond;

    float updateFreq;
    bool gameOver;

    float timer = 300;
    int winCounter = 3;

    // Start is called before the first frame update
    void Start ()
    {
        population = 7590000000;
        ratePerSecond = 2.7f;

        // The starting count grows by 2.7 for each second since a fixed UTC instant.
        System.TimeSpan elapsed = System.DateTime.UtcNow - new System.DateTime(2018, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        double time = elapsed.TotalSeconds;
        population += (long)(time * ratePerSecond);

        updateFreq = 1;
        InvokeRepeating("SlowUpdate", updateFreq, updateFreq);
    }

    // Update is called once per frame
    void Update ()
    {

    }

    public void SpeedUp ()
    {
        ratePerSecond = 7000000;
        updateFreq = 0.1f;
        CancelInvoke("SlowUpdate");
        InvokeRepeating("SlowUpdate", updateFreq, updateFreq);
    }

    void SlowUpdate ()
    {
        // insideUnitCircle.x lies in -1..1, so the factor ranges from -4 to 6 with a mean of 1.
        // After SpeedUp, each tick adds about 700,000 on average, anywhere from -2.8 million to
        // 4.2 million.
        population += UnityEngine.Mathf.RoundToInt((UnityEngine.Random.insideUnitCircle.x * 5f + 1) * ratePerSecond * updateFreq);
        if (winCounter == 0)
        {
            counter.text = "Population Saved!";
        }
        else if (population > 11000000000)
        {
            counter.text = "Game Over";
            // Lose runs only once. The win check comes first, so a won game never shows Game Over.
            if (!gameOver)
            {
                gameOver = true;
                Lose();
            }
        }
        else
        {
            counter.text = "Earth Population: " + population.ToString("N0");
        }
    }

    public void Message (string m)
    {
        CancelInvoke("SlowUpdate");
        InvokeRepeating("SlowUpdate", 4, updateFreq);
        counter.text = m;
    }

    public void Win()
    {
        winCounter--;
        if (winCounter == 0)
        {
            GameObject.Find("Planet Model").GetComponent<PlanetModel>().EndGame();
            gameOver = true;
        }
    }

    public void Lose ()
    {
        GameObject.Find("Planet Model").GetComponent<PlanetModel>().EndGame();
    }
}
