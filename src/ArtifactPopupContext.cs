/*
 * An empty PopupContext subclass, so it behaves exactly like PopupContext.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
	public class ArtifactPopupContext : PopupContext
	{
	}
}
