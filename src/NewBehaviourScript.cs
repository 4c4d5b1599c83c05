using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// These handlers have empty bodies, so invoking them changes nothing.
    /// </summary>
    public void ViewInventory()
    {

    }
    public void ViewPlanet()
    {

    }
    public void ViewPlanetMover()
    {

    }
}
