/*
 * Shows a CycleIso decoder input using the edge-decoder input view unchanged.
 */
namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.DataSource;

using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;

public class CycleIsoInputView(CycleIsoDecoderInputViewModel viewModel) : EdgeDecoderInputView(viewModel);
