/*
 * Builds one row of a GTK probe-mismatch list and keeps it bound to a single
 * ProbeMismatchItemViewModel. The row has five columns: a tile with the expected channel name, an
 * expected-probe section, an empty spacer, an actual-probe button section, and a status tile with
 * an icon and a message. Each section layers a main widget and "channel off" / "unavailable"
 * labels in one grid cell, and view-model bindings decide which of them is visible. Every binding
 * subscription and several child controls go into one CompositeDisposable, which Dispose releases.
 * Styling comes from the l_theme CSS text, applied through short-lived ThemeCssProvider instances.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Gdk;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services;
using Velbebex.Services.Extensions;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;
using Label = Gtk.Label;
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.Services.Themes;
using Velbebex.Common.Types.Drawing;

namespace GarraRio.GTK.Dialogs.ProbeMismatch
{
    public class ProbeMismatchItemView : EventBox
    {
        private readonly ProbeMismatchItemViewModel m_viewModel;
        /// <summary>
        /// Resolved from the IoC container during field initialisation, before the constructor body
        /// runs. It turns resource ids into the image bytes and message strings used below.
        /// </summary>
        private readonly Localizer m_localizer = VelbebexIoC.Default.Resolve<Localizer>();
        /// <summary>
        /// Collects every binding subscription and some child controls. It is released only by
        /// Dispose(true), so nothing built here is unbound before then.
        /// </summary>
        private readonly CompositeDisposable m_disposables = new CompositeDisposable();
        
        public ProbeMismatchItemView(ProbeMismatchItemViewModel vm)
        {
            m_viewModel = vm;
            // When the view model is already disposed, no widgets are built and no bindings are
            // attached, so the view stays an empty EventBox.
            if (m_viewModel.IsDisposed)
                return;

            CreateUI();
            
            m_viewModel.Invalidate(); // Force fully accurate UI now
        }

        private void CreateUI()
        {
            // The columns are 0 for the expected name tile, 1 for the expected section, 2 for the
            // spacer, 3 for the actual section and 4 for the status tile.
            Grid grid = new Grid { ColumnHomogeneous = false };
            Widget expectedFrame = CreateExpectedWidget();
            Widget section1Frame = CreateSection1Widget();
            Widget section2EventBox = CreateSection2EventBox();
            Widget actualFrame = CreateActualFrameWidget();
            
            grid.Attach(expectedFrame, 0, 0, 1, 1);
            grid.Attach(section1Frame, 1, 0, 1, 1);
            // This empty EventBox only holds column 2 open as a gap between the expected and
            // actual sections.
            grid.Attach(new EventBox(), 2, 0, 1, 1);
            grid.Attach(section2EventBox, 3, 0, 1, 1);
            grid.Attach(actualFrame, 4, 0, 1, 1);
            
            Add(grid);
            
            // ShowAll marks every child visible, including labels that SetShowExpectedMeta may
            // already have hidden. It therefore has to run before the constructor's Invalidate
            // call.
            this.ShowAll();
        }

        /// <summary>
        /// Builds a fixed 110x110 frame whose centred, wrapping label follows the view model's
        /// Channel. The label gets the "channel" class, whose colour comes from m_viewModel.Color
        /// at the moment the theme text is read.
        /// </summary>
        private Widget CreateExpectedWidget()
        {
            Label expectedLongNameLabel = new Label(String.Empty)
            {
                Valign = Align.Center,
                Halign = Align.Center,
                LineWrap = true,
                Wrap = true
            };

            Frame expectedLongNameFrame = new Frame
            {
                HeightRequest = 110,
                WidthRequest = 110
            };
            expectedLongNameFrame.Add(expectedLongNameLabel);
            // One-way binding from Channel to the label text. The returned subscription is kept so
            // Dispose can detach it.
            m_disposables.Add(expectedLongNameLabel.AttachPropertyUp<string>(m_viewModel,
                () => expectedLongNameLabel.Text, () => m_viewModel.Channel));

            // l_theme is evaluated fresh here. The provider is disposed as soon as both widgets
            // are themed.
            using (ThemeCssProvider themeProvider = new ThemeCssProvider(l_theme, null))
            {
                themeProvider.ThemeWidget(expectedLongNameFrame, "expected", false);
                themeProvider.ThemeWidget(expectedLongNameLabel, new[] { "channel" }, false);
            }
            return expectedLongNameFrame;
        }

        /// <summary>
        /// Builds the expected-probe frame. In grid cell (0,0) it stacks three layers: a VBox
        /// holding the probe image and localised long name, a "channel off" label and an
        /// "unavailable" label. The two bindings at the end pick the visible layer from
        /// ExpectedChannelEnabled and ExpectedAvailable.
        /// </summary>
        private Widget CreateSection1Widget()
        {
            Grid mainGrid = new Grid();
            FixedBox disabledChannelContainer = new FixedBox(true, false)
            {
                Vexpand = true,
                Hexpand = true,
                Valign = Align.Start,
                Halign = Align.Center,
                WidthRequest = 145
            };
            m_disposables.Add(disabledChannelContainer);

            Label channelDisabledTextLabel = new Label(String.Empty)
            {
                Valign = Align.Center,
                Vexpand = true,
                Halign = Align.Center,
                Hexpand = false,
                LineWrap = true,
                Wrap = true,
                WidthRequest = 145,
                Justify = Justification.Center,
            };
            disabledChannelContainer.Add(channelDisabledTextLabel);
            // The text is looked up from whatever resource id ExpectedLongNameResourceId currently
            // holds. The selector takes the first bound value as a string, giving null when there
            // is none or it is not a string.
            var disposableLoc = channelDisabledTextLabel.Localize(
                () => channelDisabledTextLabel.Text,
                m_viewModel,
                new Expression<Func<object>>[] { () => m_viewModel.ExpectedLongNameResourceId },
                values => values.FirstOrDefault() as string
                );
            m_disposables.Add(disposableLoc);

            Image longNameImage = new Image
            {
                Valign = Align.Center,
                Halign = Align.Center,
                MarginTop = 8,
            };
            // Each change of ExpectedImageResourceId loads that resource through the localizer as
            // bytes. It then replaces the image with a 108x68 Pixbuf, sized to fit inside the
            // 160-wide frame.
            m_disposables.Add(m_viewModel.AttachMethodUp(() => m_viewModel.ExpectedImageResourceId, aqImageURL =>
            {
                longNameImage.Pixbuf = new Pixbuf(m_localizer.GetObject(aqImageURL) as byte[], 108, 68);
            }));
            
            FixedBox modelLabelContainer = new FixedBox(true, false)
            {
                Vexpand = true,
                Hexpand = true,
                Valign = Align.Center,
                Halign = Align.Center,
                WidthRequest = 108
            };

            Label channelNotFoundLabel = new Label(String.Empty)
            {
                Valign = Align.Center,
                Vexpand = true,
                Halign = Align.Center,
                Hexpand = false,
                LineWrap = true,
                Wrap = true,
                Justify = Justification.Center
            };
            modelLabelContainer.Add(channelNotFoundLabel);
            // Unlike the long name, this label uses a fixed localisation key that does not depend
            // on the view model.
            m_disposables.Add(channelNotFoundLabel.Localize("Probes.ChannelOff"));
            
            FixedBox actualMsgOnColourContainer = new FixedBox(true, false)
            {
                Vexpand = true,
                Hexpand = true,
                Valign = Align.Center,
                Halign = Align.Center,
                WidthRequest = 108
            };

            Label expectedAvailableLongMessage = new Label(String.Empty)
            {
                Valign = Align.Center,
                Vexpand = true,
                Halign = Align.Center,
                Hexpand = false,
                LineWrap = true,
                Wrap = true,
                Justify = Justification.Center
            };
            actualMsgOnColourContainer.Add(expectedAvailableLongMessage);
            m_disposables.Add(expectedAvailableLongMessage.Localize("Probes.ChannelUnavailable"));
            
            using (ThemeCssProvider themeProvider = new ThemeCssProvider(l_theme, null))
            {
                themeProvider.ThemeWidget(channelNotFoundLabel, "channelOff", false);
                themeProvider.ThemeWidget(expectedAvailableLongMessage, "channelOff", false);
            }

            // Both message containers occupy the same cell and span two rows, so they overlap each
            // other and the probe box. Only widget visibility decides which one is seen.
            mainGrid.Attach(modelLabelContainer, 0, 0, 1, 2);
            mainGrid.Attach(actualMsgOnColourContainer, 0, 0, 1, 2);
            VBox expectedProbeBox = new VBox();
            // The image is packed at the top and the long-name container at the bottom of the same
            // box.
            expectedProbeBox.PackStart(longNameImage, false, false, 0);
            expectedProbeBox.PackEnd(disabledChannelContainer, false, false, 0);
            mainGrid.Attach(expectedProbeBox, 0, 0, 1, 1);

            Frame okFrame = new Frame
            {
                HeightRequest = 110,
                WidthRequest = 160
            };
            
            okFrame.Add(mainGrid);
            using (ThemeCssProvider themeProvider = new ThemeCssProvider(l_theme, null))
            {
                themeProvider.ThemeWidget(okFrame, "expected", false);
            }

            // Each binding passes its own new value and reads the other flag from the view model,
            // so a change to either flag recomputes all three widgets. For example, enabled false
            // with available true hides the probe box and shows only the "channel off" label.
            m_disposables.Add(m_viewModel.AttachMethodUp(() => m_viewModel.ExpectedChannelEnabled, a =>
            {
                SetShowExpectedMeta(expectedProbeBox, channelNotFoundLabel, expectedAvailableLongMessage,
                    a, m_viewModel.ExpectedAvailable);
            }));
            m_disposables.Add(m_viewModel.AttachMethodUp(() => m_viewModel.ExpectedAvailable, a =>
            {
                SetShowExpectedMeta(expectedProbeBox, channelNotFoundLabel, expectedAvailableLongMessage,
                   m_viewModel.ExpectedChannelEnabled, a);
            }));
            
            return okFrame;
        }
        

        /// <summary>
        /// Builds the actual-probe section as a Grid. A FoundProbeButton is overlaid by "channel
        /// off" and "unavailable" labels, and bindings keep the button's image, label, enabled
        /// state, popup, CSS class and title in step with the view model.
        /// </summary>
        private Widget CreateSection2EventBox()
        {
            Grid foundProbeEventBox = new Grid
            {
                Vexpand = true,
                Hexpand = true,
                Valign = Align.Fill,
                Halign = Align.Fill,
                HeightRequest = 110,
                WidthRequest = 160
            };

            // The resource ids passed here are only the starting values. Later changes reach the
            // button through the ImageResourceId and LabelResourceId bindings below.
            FoundProbeButton actualProbeDetectedControl = new FoundProbeButton(m_viewModel.ActualLongNameResourceId,
                m_viewModel.ActualImageResourceId, m_viewModel.ChannelProbeOptionViewModel,
                "Probes.ProbeVelbebexConnectNotDetected")
            {
                Vexpand = true,
                Hexpand = true,
                Valign = Align.Fill,
                Halign = Align.Fill,
            };
            // The button is disposed together with the view's bindings.
            m_disposables.Add(actualProbeDetectedControl);

            foundProbeEventBox.Attach(actualProbeDetectedControl, 0, 0, 1, 1);
            
            m_disposables.Add(m_viewModel.AttachMethodUp(() => m_viewModel.Enabled, a =>
            {
                actualProbeDetectedControl.SetCustomEnabledState(a);
            }));
            // Any change of PopupCloseEventSource closes the button's popup; the new value itself
            // is ignored.
            m_disposables.Add(m_viewModel.AttachMethodUp(() => m_viewModel.PopupCloseEventSource, a =>
            {
                actualProbeDetectedControl.ClosePopup();
            }));
            m_disposables.Add(m_viewModel.AttachMethodUp(() => m_viewModel.ActualImageResourceId, a =>
            {
                actualProbeDetectedControl.ImageResourceId = a;
                // ShowAlternateTitle is true only for the Missing state. It is recomputed here and
                // in the State binding, so a change to either the image id or the state refreshes
                // it.
                actualProbeDetectedControl.ShowAlternateTitle = m_viewModel.State == ProbeMatchItemState.Missing;
            }));
            
            m_disposables.Add(actualProbeDetectedControl.AttachPropertyUp<string>(m_viewModel,
                    () => actualProbeDetectedControl.LabelResourceId,
                    () => m_viewModel.ActualLongNameResourceId));

            m_disposables.Add(m_viewModel.AttachMethodUp(() => m_viewModel.State, a =>
            {
                // Incompatible swaps the "button" style class for "incompatible_button", and every
                // other state swaps it back. Removing a class that is not present does nothing in
                // GTK, so repeated calls are harmless.
                if (a == ProbeMatchItemState.Incompatible)
                {
                    actualProbeDetectedControl.StyleContext.RemoveClass("button");
                    actualProbeDetectedControl.StyleContext.AddClass("incompatible_button");
                }
                else
                {
                    actualProbeDetectedControl.StyleContext.RemoveClass("incompatible_button");
                    actualProbeDetectedControl.StyleContext.AddClass("button");
                }
                actualProbeDetectedControl.ShowAlternateTitle = m_viewModel.State == ProbeMatchItemState.Missing;
            }));

            FixedBox actualChannelDisabledContainer = new FixedBox(true, false)
            {
                Vexpand = true,
                Hexpand = true,
                Valign = Align.Center,
                Halign = Align.Center,
                WidthRequest = 108
            };

            Label actualChannelDisabledLabel = new Label(String.Empty)
            {
                Valign = Align.Center,
                Vexpand = true,
                Halign = Align.Center,
                Hexpand = false,
                LineWrap = true,
                Wrap = true,
                Justify = Justification.Center
            };
            actualChannelDisabledContainer.Add(actualChannelDisabledLabel);
            m_disposables.Add(actualChannelDisabledLabel.Localize("Probes.ChannelOff"));
            
            FixedBox actualMsgOnColourContainer = new FixedBox(true, false)
            {
                Vexpand = true,
                Hexpand = true,
                Valign = Align.Center,
                Halign = Align.Center,
                WidthRequest = 108
            };

            Label actualMsgOnColour = new Label(String.Empty)
            {
                Valign = Align.Center,
                Vexpand = true,
                Halign = Align.Center,
                Hexpand = false,
                LineWrap = true,
                Wrap = true,
                Justify = Justification.Center
            };
            actualMsgOnColourContainer.Add(actualMsgOnColour);
            m_disposables.Add(actualMsgOnColour.Localize("Probes.ChannelUnavailable"));
            
            using (ThemeCssProvider themeProvider = new ThemeCssProvider(l_theme, null))
            {
                themeProvider.ThemeWidget(actualChannelDisabledLabel, "channelOff", false);
                themeProvider.ThemeWidget(actualMsgOnColour, "channelOff", false);
            }

            // Both label containers sit in the button's cell (0,0), so the visibility logic
            // decides whether the button or a message is seen.
            foundProbeEventBox.Attach(actualMsgOnColourContainer, 0, 0, 1, 1);
            foundProbeEventBox.Attach(actualChannelDisabledContainer, 0, 0, 1, 1);
            // Same two-flag pattern as the expected section, with the button as the main control
            // and the ActualChannelEnabled and ActualAvailable flags as input.
            m_disposables.Add(m_viewModel.AttachMethodUp(() => m_viewModel.ActualChannelEnabled, a =>
            {
                SetShowExpectedMeta( actualProbeDetectedControl, actualChannelDisabledLabel, actualMsgOnColour,a, m_viewModel.ActualAvailable);
            }));
            m_disposables.Add(m_viewModel.AttachMethodUp(() => m_viewModel.ActualAvailable, a =>
            {
                SetShowExpectedMeta( actualProbeDetectedControl, actualChannelDisabledLabel, actualMsgOnColour,  m_viewModel.ActualChannelEnabled, a);
            }));
            return foundProbeEventBox;
        }
        
        /// <summary>
        /// Visibility is set on the labels themselves, not on their FixedBox containers, which stay
        /// shown. For example, channelEnabled true with available false hides the main control and
        /// the disabled label and shows only the unavailable label.
        /// </summary>
        private static void SetShowExpectedMeta(
            Widget mainControl, Label disabledLabel, Label unavailableLabel, bool channelEnabled, bool available )
        {
            // The three flags are mutually exclusive. Enabled and available shows the main
            // control, disabled and available shows the "channel off" label, and any
            // unavailable channel shows the "unavailable" label. Each call sets all three widgets, so a
            // later call fully replaces an earlier one.
            mainControl.Visible = channelEnabled & available;
            disabledLabel.Visible = !channelEnabled & available;
            unavailableLabel.Visible = !available;
        }

        /// <summary>
        /// Builds the status tile: a 40x40 themed icon above a wrapping description. The icon mask
        /// starts from the State read at construction, and each later State change updates the
        /// mask, the mask colour and the text together. For example, Incompatible gives the cross
        /// mask, the MaskIncompatible colour and the "Probes.ProbeIncompatible" message.
        /// </summary>
        private Widget CreateActualFrameWidget()
        {
            Grid grid = new Grid
            {
                HeightRequest = 110,
                WidthRequest = 110,
                Valign = Align.Center,
                Halign = Align.Center,
                Vexpand = true,
                Hexpand = true,
            };
            ThemedImage imageField = new ThemedImage(ResourceIdMask(m_viewModel.State), false, 40, 40)
            {
                Valign = Align.End,
                Halign = Align.Center,
                Hexpand = true,
                Vexpand = true,
            };
            
            Label descriptionField = new Label
            {
                Valign = Align.Start,
                Halign = Align.Center,
                Vexpand = true,
                Hexpand = true,
                LineWrap = true,
                Wrap = true
            };

            grid.Attach(imageField, 0, 0, 1, 1);
            grid.Attach(descriptionField, 0, 1, 1, 1);

            m_disposables.Add(m_viewModel.AttachMethodUp(() => m_viewModel.State, a =>
            {
                imageField.UpdateMaskResourceIdAndPredeterminedColor(
                    ResourceIdMask(a),
                    PredeterminedColourId(a)
                    );
                var descStr_dId = ResourceIdMessage(a);
                // The localizer result is cast with "as", so a resource that is not a string
                // leaves the label text null.
                descriptionField.Text = m_localizer.GetObject(descStr_dId) as string;
            }));
            
            using (ThemeCssProvider themeProvider = new ThemeCssProvider(l_theme, null))
            {
                themeProvider.ThemeWidget(grid, "expected", false);
            }

            return grid;
        }
        
        /// <summary>
        /// Expression-bodied, so the text is rebuilt on every read and the "channel" colour is the
        /// view model's Color at that moment. Nothing rebinds the colour later. In this
        /// interpolated verbatim string each "{{{{Name}}}}" comes out as the literal token
        /// "{{Name}}", and each "{{" around a CSS block comes out as a single brace.
        /// </summary>
        string l_theme =>
            $@"
@define-color fg_color {{{{MultiStateNormalBackgroundColor}}}};
@define-color bg_color {{{{MultiStateNormalForegroundColor}}}};
@define-color black_color {{{{MainWindowForegroundColor}}}};

.expected {{
  background-color: @fg_color;
  color: @black_color;
  font-size: {{{{$xsmallFont}}}}; 
}}

.channel {{
  color: {ColorExtensions.ToCssString(m_viewModel.Color)};
  font-size: 50;
}}

.channelOff {{
   color: @black_color;
   font-size: 19;
}}
";

        /// <summary>
        /// Maps a state to the icon mask resource: the tick for Full, IntergenerationMatch and
        /// ReducedMatch, the cross for Incompatible, and the question mark for UnknownUnit and
        /// Missing. Any other value falls through to "CommonTerms.Empty".
        /// </summary>
        private static string ResourceIdMask(ProbeMatchItemState state)
        {
            switch (state)
            {
                case ProbeMatchItemState.Full:
                case ProbeMatchItemState.IntergenerationMatch:
                case ProbeMatchItemState.ReducedMatch:
                {
                    return "IconsImages.Mismatch_DeviceMismatchTick_alpha_216x216";
                }
                case ProbeMatchItemState.Incompatible:
                {
                    return "IconsImages.Mismatch_DeviceMismatchCross_alpha_216x216";
                }
                case ProbeMatchItemState.UnknownUnit:
                case ProbeMatchItemState.Missing:
                {
                    return "IconsImages.Mismatch_QuestionMark_alpha_216x216";
                }
            }
            return "CommonTerms.Empty";
        }

        /// <summary>
        /// Maps a state to its description key. Any state not listed here falls through to the same
        /// "Probes.ProbeMatch" message used for Full and IntergenerationMatch.
        /// </summary>
        private static string ResourceIdMessage(ProbeMatchItemState state)
        {
            switch(state)
            {
                case ProbeMatchItemState.ReducedMatch:
                {
                    return "Probes.ProbeRangeMismatch";
                }
                case ProbeMatchItemState.Full:
                case ProbeMatchItemState.IntergenerationMatch:
                {
                    return "Probes.ProbeMatch";
                }
                case ProbeMatchItemState.Incompatible:
                {
                    return "Probes.ProbeIncompatible";
                }
                case ProbeMatchItemState.UnknownUnit:
                {
                    return "Probes.ProbeUndefinedUnit";
                }
                case ProbeMatchItemState.Missing:
                {
                    return "Probes.ProbeMissing";
                }
            }
            return "Probes.ProbeMatch";
        }

        /// <summary>
        /// Only Full, IntergenerationMatch, Incompatible and ReducedMatch get their own mask colours.
        /// Every other state uses the alert colour.
        /// </summary>
        private static Velbebex.Common.Types.Drawing.Color PredeterminedColourId(ProbeMatchItemState state)
        {
            switch (state)
            {
                case ProbeMatchItemState.Full:
                case ProbeMatchItemState.IntergenerationMatch:
                {
                    return ThemeArgs.MaskOk.ToResourcedHTMLColour();
                }
                case ProbeMatchItemState.Incompatible:
                {
                    return ThemeArgs.MaskIncompatible.ToResourcedHTMLColour();
                }
                // ReducedMatch shares the tick icon with the full matches but is told apart here
                // by the information colour.
                case ProbeMatchItemState.ReducedMatch:
                {
                    return ThemeArgs.MaskInformation.ToResourcedHTMLColour();
                }
                default:
                {
                    return ThemeArgs.MaskAlert.ToResourcedHTMLColour();
                }
            }
        }

        /// <summary>
        /// When disposing is true, releasing the composite detaches every binding and disposes the
        /// controls registered with it before the base EventBox is disposed. A second Dispose of a
        /// CompositeDisposable does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
