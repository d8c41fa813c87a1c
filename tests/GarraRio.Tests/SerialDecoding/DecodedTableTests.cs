/*
 * Tests for the decoded-packet table of a serial decoder configuration: filtering through the
 * filter chips and the add popover, searching up and down through matches, lookup templates that
 * replace values with text, and CSV export of the visible columns. The Decoded helper builds a
 * UART configuration and fills its table directly, so no signal is decoded. Every table starts
 * with one row per value given, in that order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.GarraRio.SerialDecoding.Helpers;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Lookup;
using Xunit;

namespace GarraRio.Tests.SerialDecoding
{
    public class DecodedTableTests
    {
        /// <summary>
        /// Each value becomes a packet starting i ms in and lasting 0.5 ms, with Parity set true.
        /// SetPackets takes the decoder's field names as the table's columns.
        /// </summary>
        private static SerialDecoderConfiguration Decoded(params long[] values)
        {
            var config = new SerialDecoderConfiguration(new UartDecoder(), "UART 1");
            var packets = values.Select((v, i) =>
            {
                var p = new SerialPacket(i * 1e-3, i * 1e-3 + 5e-4);
                p.Fields["Data"] = v;
                p.Fields["Parity"] = true;
                return p;
            });
            config.Table.SetPackets(config.Decoder.FieldNames, packets);
            return config;
        }

        [Fact]
        public void A_filter_data_equals_0x55_keeps_only_those_rows()
        {
            var table = Decoded(0x55, 0x12, 0x55, 0x7F).Table;
            var chips = new SerialDecodingFilterCollectionViewModel(table);
            var popover = new SerialDecodingFilterAddViewModel(table, chips);

            // Only the query is set, so the column and operator are the setup's defaults. The chip
            // name below shows that these are Data and Equals.
            popover.SetupViewModel.QueryViewModel.Query = "0x55";
            popover.Add.Execute(null);

            // The chip splits its name at the colons and shows "Data : Equals : 0x55".
            Assert.Equal("Data:Equals:0x55", chips.Items.Single().Name);
            Assert.True(popover.SetupViewModel.OperatorViewModel.IsVisible);
            // 0x55 occurs at rows 0 and 2, so two of the four rows remain.
            Assert.Equal(2, table.Rows.Count);
            Assert.All(table.Rows, r => Assert.Equal(0x55L, r.Fields["Data"]));

            chips.Items.Single().Delete.Execute(null);
            // Deleting the chip removes its filter and brings back all four rows.
            Assert.Equal(4, table.Rows.Count);
        }

        [Fact]
        public void The_filter_offers_the_decoded_columns_and_a_filter_drops_a_search_match_past_its_rows()
        {
            var config = new SerialDecoderConfiguration(new UartDecoder(), "UART 1");
            var vm = new SerialDecodingTableViewModel(new SerialDecodingModel(), config);
            // The packets are copied from a second configuration into the table the view model
            // shows.
            config.Table.SetPackets(config.Decoder.FieldNames, Decoded(0x55, 0x12, 0x55, 0x7F).Table.Packets);
            vm.TableSearchViewModel.SearchString = "0x55";
            vm.TableSearchViewModel.SearchDown.Execute(null);
            // Two SearchDown steps move to the second 0x55 match, row 2.
            vm.TableSearchViewModel.SearchDown.Execute(null);

            var setup = vm.FilterAddViewModel.SetupViewModel;
            // Time and Error come before the decoder's own fields Data and Parity.
            Assert.Equal(new[] { "Time", "Error", "Data", "Parity" }, setup.ColumnViewModel.ItemSource.Select(i => i.Name));
            setup.QueryViewModel.Query = "0x7F";
            vm.FilterAddViewModel.Add.Execute(null);

            Assert.Single(config.Table.Rows);
            // The filter leaves only the 0x7F row. The current match, row 2, is filtered out, so
            // the search has no current match and reports -1.
            Assert.Equal(-1, vm.TableSearchViewModel.CurrentMatch);
        }

        [Fact]
        public void Search_steps_down_and_up_through_the_matches()
        {
            var table = Decoded(0x55, 0x12, 0x55, 0x7F).Table;

            // The start index is excluded from the search. From -1 downward the first match is row
            // 0, from 0 it is row 2, and from 2 upward it is row 0 again.
            int first = table.Search("Data", "0x55", -1, true);
            int second = table.Search("Data", "0x55", first, true);
            int back = table.Search("Data", "0x55", second, false);

            Assert.Equal(0, first);
            Assert.Equal(2, second);
            Assert.Equal(0, back);
        }

        [Fact]
        public void A_lookup_template_turns_0x55_into_its_text()
        {
            var config = Decoded(0x55, 0x12);
            string path = Path.GetTempFileName();
            try
            {
                // The template is a CSV with a Value,Text header row. Only 0x55 is given a text.
                File.WriteAllText(path, "Value,Text\n0x55,Hello\n");
                // The view model is disposed before the checks, so the loaded lookup must stay on
                // the table itself.
                using (var vm = new SerialDecodingLookupViewModel(config.Table))
                {
                    vm.LoadTemplate.Execute(path);
                }

                Assert.True(config.Table.LookupEnabled);
                Assert.Equal("Hello", config.Table.Text(config.Table.Rows[0], "Data"));
                // A value with no entry in the template keeps its hex text.
                Assert.Equal("0x12", config.Table.Text(config.Table.Rows[1], "Data"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void The_decoded_data_export_writes_the_visible_columns_of_the_named_decoder()
        {
            var model = new SerialDecodingModel();
            var config = Decoded(0x55);
            // The hidden Parity column must be left out of the export.
            config.Table.HiddenColumns.Add("Parity");
            model.Decoders.Add(config);
            var exporter = new DecodedDataExporter(model);
            // A GUID in the file name keeps runs from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), "sersig-export-" + System.Guid.NewGuid() + ".csv");
            try
            {
                Assert.True(exporter.Export(new List<string> { "UART 1" }, path));

                var lines = File.ReadAllLines(path);
                Assert.Equal("Time,Error,Data", lines[0]);
                // Only the end of the row is fixed, because the Time text is not checked. Error
                // prints as False and Data as hex.
                Assert.EndsWith(",False,0x55", lines[1]);
                Assert.Equal(new[] { "UART 1" }, exporter.DecoderNames);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
