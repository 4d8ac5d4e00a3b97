// Stand-in for the 2D fluid asset's ParticlesAreaManipulator behaviour: plain, it stirs nothing.
using UnityEngine;

public class ParticlesAreaManipulator : MonoBehaviour
{
}
