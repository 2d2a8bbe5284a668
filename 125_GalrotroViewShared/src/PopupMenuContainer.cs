/*
 * Wraps a WinForms ContextMenuStrip as a popup item. Callers fill it with menu items and show it
 * at a preferred location. They learn that it closed through the Closed event, which relays the
 * strip's own Closed event with this container as sender.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
	public class PopupMenuContainer : IPopupItem
	{
		public event EventHandler Closed;

		public ContextMenuStrip Menu { get; private set; }

		public PopupMenuContainer()
		{
			Menu = new ContextMenuStrip();
			Menu.Closed += (sender, e) => OnClosed();
		}

		public void GenerateMenuStrip(IEnumerable<IMenuItemTool> items)
		{
			if (items == null)
			{
				return;
			}

			foreach (var item in items)
			{
				// Items that are not ToolStripMenuItem instances are skipped silently, whereas the
				// IMenuItemTool overload of AddMenuStrip casts directly and throws
				// InvalidCastException for them.
				var menuStrip = item as ToolStripMenuItem;
				if (menuStrip != null)
				{
					Menu.Items.Add(menuStrip);
				}
			}
		}

		public void AddMenuStrip(IMenuItemTool item)
		{
			if (item == null)
			{
				return;
			}

			Menu.Items.Add((ToolStripMenuItem)item);
		}

		public void AddMenuStrip(ToolStripMenuItem item)
		{
			if (item == null)
			{
				return;
			}

			Menu.Items.Add(item);
		}

		public int ClearMenu()
		{
			Menu.Items.Clear();
			return Menu.Items.Count;
		}

		void OnClosed()
		{
			var handler = Closed;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		public void Close()
		{
			Menu.Close();
		}

		public Control SourceControl
		{
			get { return Menu; }
		}

		public void Show(PopupInfo info)
		{
			// Calling Show while the menu is visible hides it instead, so repeated calls toggle
			// the menu.
			if (IsDisplayed)
			{
				Menu.Visible = false;
				return;
			}

			Menu.Show(info.PreferredLocation);
		}

		public bool IsDisplayed
		{
			get { return Menu.Visible; }
		}
	}
}
