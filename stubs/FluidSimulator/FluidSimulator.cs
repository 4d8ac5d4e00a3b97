// Stand-in for the 2D fluid asset's FluidSimulator behaviour: plain, it simulates and draws nothing.
using UnityEngine;

public class FluidSimulator : MonoBehaviour
{
}
