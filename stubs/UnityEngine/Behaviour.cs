// Stand-in for UnityEngine.Behaviour: a component that can be enabled or disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				OnEnabledChanged();
			}
		}

		internal bool enabledRaw { set { _enabled = value; } }

		internal virtual void OnEnabledChanged() { }
	}
}
