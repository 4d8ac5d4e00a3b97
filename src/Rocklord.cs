/*
 * Empty MonoBehaviour that adds no fields or behaviour of its own.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Landetor
{
    public class Rocklord : MonoBehaviour 
    {
    }
}
