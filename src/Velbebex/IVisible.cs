namespace Velbebex
{
	/// <summary>Something that can be shown or hidden.</summary>
	interface IVisible
	{
		bool Visible { get; set; }
	}
}
