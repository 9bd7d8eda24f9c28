/*
 * Unity component with empty Start and Update hooks, adding no behaviour.
 */
using UnityEngine;

namespace SELVERA_C.FishingGroundMode
{
    public class VisitorPlayer : MonoBehaviour
    { 
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
