/*
 * Shrinks its object to 98% of its current scale every frame and destroys the object once the
 * accumulated time exceeds DestroySceond seconds.
 */
using UnityEngine;

namespace proEscapeMasters
{
    public class SandDestroyMySelf : MonoBehaviour
    {
        public float DestroySceond;
        private float time;

        private void Update()
        {
            time += Time.deltaTime;
            transform.localScale *= 0.98f;
            if (time > DestroySceond)
            {
                Object.Destroy(gameObject);
            }
        }
    }

}
