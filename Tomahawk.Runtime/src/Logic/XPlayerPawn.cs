#region Using directives


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Tomahawk.Runtime;
using Tomahawk.Runtime.Input;
using Tomahawk.Serialization.SerialBoost;
#endregion

namespace Tomahawk.Runtime.Logic
{
	/// <summary>
	/// A player pawn is a pawn controlled by player input. It's abstract because then
	/// maybe certain pawn types dont need it...
	/// </summary>
	public abstract class XPlayerPawn : XPawn
	{
		#region Constructors
		/// <summary>
		/// Create the pawn
		/// </summary>
		protected XPlayerPawn()
		{
			
		}
		#endregion
	}
}
