using System;
using System.Reactive.Disposables;

namespace GarraRioViews;

/// <summary>
/// The button half of the note: Delete and the arrow buttons, and the loaded text.
/// </summary>
internal sealed partial class TextAnnotationBox
{
	#region Button events

	private const double ArrowStep = 0.1;

	/// <summary>
	/// Wires Delete (removes the note) and the arrow buttons (move it up or down by a tenth of the
	/// drawing area), and shows the text the note was loaded with.
	/// </summary>
	private void InitializeButtonEvents()
	{
		m_deleteButtonLeft.Clicked += OnDeleteButtonClicked;
		m_deleteButtonRight!.Clicked += OnDeleteButtonClicked;
		m_addArrowButtonNorth!.Clicked += OnNorthArrowClicked;
		m_addArrowButtonSouth!.Clicked += OnSouthArrowClicked;
		m_compositeDisposable.Add(Disposable.Create(() =>
		{
			m_deleteButtonLeft.Clicked -= OnDeleteButtonClicked;
			m_deleteButtonRight.Clicked -= OnDeleteButtonClicked;
			m_addArrowButtonNorth.Clicked -= OnNorthArrowClicked;
			m_addArrowButtonSouth.Clicked -= OnSouthArrowClicked;
		}));

		if (!string.IsNullOrEmpty(m_textAnnotationViewModel.Value) && m_textView!.Buffer.Text != m_textAnnotationViewModel.Value)
		{
			m_textView.Buffer.Text = m_textAnnotationViewModel.Value;
		}
	}

	private void OnNorthArrowClicked(object sender, EventArgs e)
	{
		m_textAnnotationViewModel.ProportionalY -= ArrowStep;
		UpdatePosition();
	}

	private void OnSouthArrowClicked(object sender, EventArgs e)
	{
		m_textAnnotationViewModel.ProportionalY += ArrowStep;
		UpdatePosition();
	}

	#endregion
}
