// Stand-in for the outside physics engine (FarseerPhysics) and its engine component
// FSBodyComponent: a body that only carries its flags. Nothing is simulated.
using UnityEngine;

namespace FarseerPhysics.Dynamics {
	[System.Flags]
	public enum BodyFlags {
		None = 0,
		Awake = 1
	}

	public class Body {
		public BodyFlags Flags;
	}
}

public class FSBodyComponent : MonoBehaviour {
	public FarseerPhysics.Dynamics.Body PhysicsBody = new FarseerPhysics.Dynamics.Body();
}
