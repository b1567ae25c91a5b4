/*
 * Start places twelve copies of oneTerrain one unit apart along x, from 0 to 11, and keeps each
 * one in theTerrain.
 */
using UnityEngine;
using System.Collections;

public class Main : MonoBehaviour {
    public GameObject oneTerrain;
    public ArrayList theTerrain = new ArrayList();

    void CreateBlock()
    {
        for (int i = 0; i < 12; i++) {
            theTerrain.Add(Instantiate(oneTerrain, Vector3.right * i, Quaternion.identity));
        }
    }

    void Start()
    {
        CreateBlock();
    }

    void Update()
    {
    }
}
