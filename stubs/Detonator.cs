// Stand-in for the Detonator explosion effect: no particles; the effect's object goes after its duration.
using UnityEngine;

public class Detonator : MonoBehaviour
{
	public float size = 10f;
	public float duration = 3f;

	public void Explode() { Destroy(gameObject, duration); }
}
