using UnityEngine;

public class DestroyOnDistance : MonoBehaviour 
{

	public float maxDistance;
	private Vector3 _originalPos;

	// Use this for initialization
	void Start ()
	{
		// The start point is fixed at Start, so distance is measured from where the object first
		// appeared.
		_originalPos = transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// A maxDistance of 0 or less destroys the object on the first Update.
		if ( Vector3.Distance( _originalPos, transform.position ) >= maxDistance )
			Destroy( gameObject );
	}
}
