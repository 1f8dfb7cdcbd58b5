#region Using directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Tomahawk.Runtime;
using Tomahawk.Runtime.Input;
using Tomahawk.Serialization.SerialBoost;

using System.Xml.Serialization;
#endregion

namespace Tomahawk.Runtime.Logic
{
	/// <summary>
	/// A pawn is a character (player, enemy, npc..)
	/// </summary>
	public abstract class XPawn : XActor
	{
		#region Types
		/// <summary>
		/// For a pawn to process something, decomposing in commands makes 
		/// the code easier to maintain
		/// </summary>
		public abstract class PawnCommand
		{
			protected PawnCommand()
			{

			}
		}

		/// <summary>
		/// Raised when a pawn doesn't accept a command
		/// </summary>
		public class UnknownCommandException : XObject.LogicException
		{
			/// <summary>
			/// The message uses the runtime type's full name, so command must not be null.
			/// </summary>
			public UnknownCommandException(PawnCommand command)
				: base("This pawn type cannot hangle commands of type " +
						command.GetType().FullName, null)
			{
			}
		}
		#endregion

		#region Fields
		XController controller;
		#endregion
		
		#region Getters/Setters
		[XmlElementAttribute("Controller")]
		public XController Controller
		{
			get { return controller; }
			set { controller = value; }
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Implementation details, implemented by subclasses 
		/// </summary>
		/// <param name="command">The command to process</param>
		protected abstract void processCommand(PawnCommand command);
		#endregion

		#region Internal methods
		/// <summary>
		/// A method for the controller call back
		/// </summary>
		/// <param name="command">The command to process</param>
		internal void ReceiveCommand( PawnCommand command )
		{
			// Dispatches to the subclass, which may throw UnknownCommandException for command
			// types it does not handle.
			processCommand( command );
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Create the pawn
		/// </summary>
		protected XPawn()
		{
			
		}
		#endregion
		
	}
}
