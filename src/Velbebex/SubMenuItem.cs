/*
 * Xwt menu item that owns a submenu created in its constructor, and adds, finds and clears
 * clickable entries with images.
 */
using Xwt;
using System;

namespace Velbebex {
	class SubMenuItem :MenuItem, IMenuItem	{
		public bool Enabled{
			set{}
		}

		public int ItemCount {
			get{return this.SubMenu.Items.Count;}
		}

		public SubMenuItem(string s):base(s){
			SubMenu = new Menu();
		}

		/// <summary>
		/// Compares the sender by reference against each submenu item and returns the index of the
		/// first match. Throws ArgumentException when the sender is none of them.
		/// </summary>
		public int IndexOfSender(object sender){
			for(int i=0; i < this.SubMenu.Items.Count; ++i)	{
				object o = sender as object;
				object item = this.SubMenu.Items[i] as object;
				if(o == item) {
					return i;
				}
			}
			throw new ArgumentException("No MenuItem has this sender!");
		}

		public void AddMenuItem(string truncName, System.Drawing.Image image, EventHandler fileClick) {
			MenuItem item = new MenuItem(truncName);
			item.Clicked += fileClick;
			item.Image = ImageConverter.ToXwtImage(image);
			this.SubMenu.Items.Add(item);
		}

		/// <summary>
		/// Removes the first item repeatedly until the list is empty.
		/// </summary>
		public void ClearItems() {
			while(this.SubMenu.Items.Count >0) {
				SubMenu.Items.Remove(SubMenu.Items[0]);
			}
		}
	}
}
