/*
 * Holds the name, progress and description text meshes that a chooser fills in.
 */
using UnityEngine;

public class PackageButton : MonoBehaviour {

    public TextMesh Name;
    public TextMesh Done;
    public TextMesh Description;

    void Start()
    {
    }

    void Update()
    {
    }
}
