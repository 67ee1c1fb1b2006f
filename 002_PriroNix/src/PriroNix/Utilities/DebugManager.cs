using System;
using System.Collections.Generic;

namespace PriroNix.Utilities
{
	/// <summary>
	/// A button holds an action, an inspector a getter whose text OnGUI reads while its tab shows.
	/// </summary>
	public class DebugItem
	{
		public string name;
		public Action action;
		public Func<string> inspector;
		public string text;
	}

	/// <summary>
	/// Debug overlay state: named tabs of buttons and inspectors, shown or hidden. The first tab
	/// added is the current one.
	/// </summary>
	public class DebugManager
	{
		static DebugManager _instance = null;

		public bool showDebug;
		public bool showDeviceInfo;
		public string currentTab;
		public Dictionary<string, List<DebugItem>> tabs = new Dictionary<string, List<DebugItem>>();

		public static DebugManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DebugManager();
				}
				return _instance;
			}
		}

		public void Update()
		{
		}

		public void OnGUI()
		{
			if (showDebug && currentTab != null)
			{
				List<DebugItem> items = tabs[currentTab];
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].inspector != null)
					{
						items[i].text = items[i].inspector();
					}
				}
			}
		}

		public void Show(bool val)
		{
			showDebug = val;
		}

		public void ToggleDebug()
		{
			showDebug = !showDebug;
		}

		public void ToggleDeviceInfo()
		{
			showDeviceInfo = !showDeviceInfo;
		}

		public void AddInspector(string name, Func<string> inspector, string tab)
		{
			AddItem(tab, new DebugItem { name = name, inspector = inspector });
		}

		public void AddButton(string name, Action action, string tab)
		{
			AddItem(tab, new DebugItem { name = name, action = action });
		}

		void AddItem(string tab, DebugItem item)
		{
			if (!tabs.ContainsKey(tab))
			{
				tabs.Add(tab, new List<DebugItem>());
			}
			tabs[tab].Add(item);

			if (currentTab == null)
			{
				currentTab = tab;
			}
		}
	}
}
