/*
 * Draws a particle effect on the foreground sorting layer at order 1 and destroys it 0.9 seconds
 * after Start.
 */
using UnityEngine;

public class DestroyParticleHandler : MonoBehaviour {
    // Use this for initialization
    void Start () {
        transform.GetComponent<ParticleSystemRenderer>().sortingLayerName = "foreground";
        transform.GetComponent<ParticleSystemRenderer>().sortingOrder = 1;

        Invoke("DestroyParticle", 0.9f);
	}
	
    void DestroyParticle()
    {
		Destroy (this.gameObject);
    }

}
