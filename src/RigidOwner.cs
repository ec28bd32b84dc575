/*
 * Links a rigid back to this owner by setting the rigid's _owner field.
 */
namespace Digger
{
	public class RigidOwner {

		public RigidOwner()
		{
		}

		public void SetRigid(Rigid rigid)
		{
			rigid._owner = this;
		}
	}
}
