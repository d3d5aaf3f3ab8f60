/*
 * An interactivity trigger that listens to KeyDown and runs its actions only for the Space key.
 * Other keys are ignored.
 */
using System; 
using System.Windows.Input; 
using System.Windows.Interactivity;

namespace SystemOptimizer.Helpers 
{ 
	public class SpaceKeyDownEventTrigger : EventTrigger 
	{ 
		public SpaceKeyDownEventTrigger() : base("KeyDown") 
		{ 
		} 

		protected override void OnEvent(EventArgs eventArgs) 
		{ 
			var key = eventArgs as KeyEventArgs;
			if (key != null 
				&& key.Key == Key.Space)
			{
				base.InvokeActions(eventArgs);
			}
		}
	}
}
