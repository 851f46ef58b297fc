/*
 * Each frame sets the _CutOff shader value of two star meshes from their ratings, so a rating of 1
 * gives a cutoff of 0.
 */
using UnityEngine;

public class ShopItemOld : MonoBehaviour {
    public GameObject infantryStars;
    public GameObject vehicleStars;

    public float infantryRating;
    public float vehicleRating;

    void Start () {
    }
	
	void Update () {
        infantryStars.renderer.material.SetFloat("_CutOff", 1 - infantryRating);
        vehicleStars.renderer.material.SetFloat("_CutOff", 1 - vehicleRating);
    }
}
