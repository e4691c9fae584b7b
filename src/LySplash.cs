/*
 * Declares a splash layer type whose Start and Update methods are empty.
 */
using UnityEngine;

public class LySplash : XLayer {

    void Start()
    {
        
    }
    void Update()
	{

	}
}
