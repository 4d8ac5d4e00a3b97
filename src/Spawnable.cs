/*
 * Empty abstract MonoBehaviour base class that other components can derive from.
 */
using UnityEngine;

namespace Landetor
{
   public abstract class Spawnable : MonoBehaviour
   {
   }
}
