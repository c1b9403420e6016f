/*
 * A MonoBehaviour whose Start and Update are both empty, so attaching it changes nothing.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    private void Start()
    {
      
    }
    
    private void Update()
    {
       
        
    }
}
