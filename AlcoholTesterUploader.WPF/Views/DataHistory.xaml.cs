/*
 * Shows the history of alcohol test records in a grid and exports them to an .xls workbook (NPOI)
 * or a PDF (MigraDoc). Column order, headers and the visibility of the initiative/passive result
 * column all come from application resources; the grid, the Excel export and the PDF export each
 * read the same keys, so changing a key's value affects all three. Both exports take rows from the
 * view model's TestDatas, either all of them or only those with IsChecked set, and then open the
 * saved file. The selected protocol type decides whether the coordinate, image and other
 * protocol-specific columns appear.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using AlcoholTestUploader.Core.Models;
using AlcoholTesterUploader.WPF.Converters;
using AlcoholTesterUploader.WPF.ViewModels;
using Calroren.Common.Extensions;
using Microsoft.Win32;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using Section = MigraDocCore.DocumentObjectModel.Section;
using Style = MigraDocCore.DocumentObjectModel.Style;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;
using CellVerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment;

namespace AlcoholTesterUploader.WPF.Views
{
    /// <summary>
    /// DataHistory.xaml 的交互逻辑
    /// </summary>
    public partial class DataHistory
    {
        /// <summary>
        /// Builds the view and applies column positions and visibility from application resources.
        /// The view model already exists at this point because it is created by a field
        /// initializer.
        /// </summary>
        public DataHistory()
        {
            // The DataContext is set before InitializeComponent, so bindings declared in XAML
            // resolve against _vm as soon as they are created.
            DataContext = _vm;

            InitializeComponent();

            // A missing resource key gives null, the cast yields a null int?, and the column falls
            // back to -1. The grid uses the resource value directly, while both exports subtract
            // one from it.
            GridDeviceNumberColumn.DisplayIndex = (int?)Application.Current.Resources["GridDeviceNumberOrder"] ?? -1;
            GridDataIdColumn.DisplayIndex = (int?)Application.Current.Resources["GridDataIdOrder"] ?? -1;
            GridTestTimeColumn.DisplayIndex = (int?)Application.Current.Resources["GridTestTimeOrder"] ?? -1;
            GridTemperatureColumn.DisplayIndex = (int?)Application.Current.Resources["GridTemperatureOrder"] ?? -1;
            GridAlcoholLevelColumn.DisplayIndex = (int?)Application.Current.Resources["GridAlcoholLevelOrder"] ?? -1;
            GridTestResultColumn.DisplayIndex = (int?)Application.Current.Resources["GridTestResultOrder"] ?? -1;
            GridCarNumberColumn.DisplayIndex = (int?)Application.Current.Resources["GridCarNumberOrder"] ?? -1;
            GridUnitColumn.DisplayIndex = (int?)Application.Current.Resources["GridUnitOrder"] ?? -1;
            GridDrivingLicenseNumberColumn.DisplayIndex =
                (int?)Application.Current.Resources["GridDrivingLicenseNumberOrder"] ?? -1;
            GridPolicOfDutyColumn.DisplayIndex = (int?)Application.Current.Resources["GridPolicOfDutyOrder"] ?? -1;
            LatitudeColumn.DisplayIndex = (int?)Application.Current.Resources["GridLatitudeOrder"] ?? -1;
            LongitudeColumn.DisplayIndex = (int?)Application.Current.Resources["GridLongitudeOrder"] ?? -1;
            ImageColumn.DisplayIndex = (int?)Application.Current.Resources["GridImageOrder"] ?? -1;
            GridTestResultPassiveOrRejectedColumn.DisplayIndex =
                (int?)Application.Current.Resources["GridTestResult_PassiveOrRejected_Order"] ?? -1;
            // If no visibility resource is defined, the initiative/passive column stays visible.
            // The exports read the same key but treat a missing value as hidden, so the grid and
            // the exported files can disagree.
            GridTestResultPassiveOrRejectedColumn.Visibility =
                (Visibility?)Application.Current.Resources["GridTestResult_InitiativeOrPassiveColumn_Visibility"] ??
                Visibility.Visible;
        }

        /// <summary>
        /// Asks the view model to rebuild its serial number list each time the drop-down opens, so
        /// the list is current when the user picks from it.
        /// </summary>
        private void SerialNumbersCombox_OnDropDownOpened(object sender, EventArgs e)
        {
            _vm.RefreshSerialNumbers();
        }

        //click ExportToExcelButton event
        //features: export data to excel or export selected row to excel and automatically open it after exported
        private void ExportToExcelButton_OnClick(object sender, RoutedEventArgs e)
        {
            // One handler serves both the "export all" and "export selected" buttons. It tells
            // them apart by the button's Name, so renaming ExportSelectedToExcelButton in XAML
            // would quietly make it export every row.
            var onlySelected = (sender as Button)?.Name == "ExportSelectedToExcelButton";


            // The default file name embeds the current time in the format yy_MM_dd HH_mm_ss, which
            // uses only characters that are valid in a file name, so repeated exports get distinct
            // names.
            var saveFileDialog = new SaveFileDialog
            {
                Filter = "excel files(*.xls)|*.xls",
                FileName = string.Format("Alcohol Record DataExport {0:yy_MM_dd HH_mm_ss}.xls", DateTime.Now),
                DefaultExt = "xls",
                AddExtension = true,
                RestoreDirectory = true
            };

            var result = saveFileDialog.ShowDialog();

            // ShowDialog returns a nullable bool. Both null and false count as a cancel, and
            // nothing is built or written.
            if (!result.HasValue || !result.Value) return;

            // The workbook is built entirely in memory before the file is opened, so a failure
            // while building it leaves no partly written file behind.
            var workBook = ExportToWorkBook(onlySelected);

            // FileMode.Create overwrites any existing file with the chosen name. Write errors here
            // are not caught and propagate out of the click handler.
            using (var fs = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write))
            {
                workBook.Write(fs);
            }

            try
            {
                // UseShellExecute = true makes the OS open the .xls with the program associated
                // with that file type instead of trying to run it as an executable. Any failure to
                // launch shows an error box.
                Process.Start(new ProcessStartInfo(saveFileDialog.FileName) {UseShellExecute = true});
            }
            catch (Exception)
            {
                MessageBox.Show("找不到导出文件", "导出失败！");
            }
        }

        /// <summary>
        /// 导出到 NPOI的excel 对象
        /// </summary>
        /// <param name="onlySelected"></param>
        /// <returns></returns>
        private HSSFWorkbook ExportToWorkBook(bool onlySelected)
        {
            // ToList takes a snapshot, so later changes to TestDatas do not affect this export.
            // With onlySelected set, only rows whose IsChecked is true remain; an empty result
            // still produces a workbook with just the header row.
            var datas = _vm.TestDatas.ToList();

            if (onlySelected)
            {
                datas = datas.Where(item => item.IsChecked).ToList();
            }

            var hssfworkbook = new HSSFWorkbook();

            var sheet = hssfworkbook.CreateSheet("Sheet1");

            int rowIndex = 0;

            // The flag is true only when the resource exists, is a Visibility, and equals Visible.
            // A missing key or a value of another type counts as hidden.
            var showInitiativeOrPassiveColumn = Application.Current.Resources["GridTestResult_InitiativeOrPassiveColumn_Visibility"] is Visibility &&
                                      (Visibility) Application.Current.Resources["GridTestResult_InitiativeOrPassiveColumn_Visibility"] == Visibility.Visible;

            // Row 0 holds the headers and data starts at row 1. Cells are placed by the column
            // index computed from resources, not by the order of the statements below.
            var headerRow = sheet.CreateRow(rowIndex);
            //header
            var deviceNumberOrder = ((int?)Application.Current.Resources["GridDeviceNumberOrder"] ?? 0) - 1;
            // Resource orders are treated as one-based and converted to zero-based cell indexes.
            // For example, GridDataIdOrder = 2 gives cell 1. A missing key gives 0 - 1 = -1, which
            // makes the column be skipped below.
            var gridDataIdOrder = ((int?)Application.Current.Resources["GridDataIdOrder"] ?? 0) - 1;
            var gridTestTimeOrder = ((int?)Application.Current.Resources["GridTestTimeOrder"] ?? 0) - 1;
            var gridTemperatureOrder = ((int?)Application.Current.Resources["GridTemperatureOrder"] ?? 0) - 1;
            var gridAlcoholLevelOrder = ((int?)Application.Current.Resources["GridAlcoholLevelOrder"] ?? 0) - 1;
            var gridTestResultOrder = ((int?)Application.Current.Resources["GridTestResultOrder"] ?? 0) - 1;
            var gridTestResultPassiveOrRejectedOrder = ((int?)Application.Current.Resources["GridTestResult_PassiveOrRejected_Order"] ?? 0) - 1;
            // Columns after the test result are shifted left by one more when the
            // initiative/passive column is hidden, to close its gap. For example,
            // GridCarNumberOrder = 9 gives cell 8 when shown and cell 7 when hidden. A missing key
            // makes the nullable subtraction null, which becomes -1.
            var gridCarNumberOrder = ((int?)Application.Current.Resources["GridCarNumberOrder"] -
                                       (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;
            var gridUnitOrder = ((int?)Application.Current.Resources["GridUnitOrder"] -
                                  (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;
            var gridDrivingLicenseNumberOrder =
                ((int?)Application.Current.Resources["GridDrivingLicenseNumberOrder"] -
                 (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;
            var gridPolicOfDutyOrder = ((int?)Application.Current.Resources["GridPolicOfDutyOrder"] -
                                         (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;
            var gridLatitudeOrder = ((int?)Application.Current.Resources["GridLatitudeOrder"] -
                                      (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;
            var gridLongitudeOrder = ((int?)Application.Current.Resources["GridLongitudeOrder"] -
                                       (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;
            var gridImageOrder = ((int?)Application.Current.Resources["GridImageOrder"] -
                                   (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;


            // An index of -1 means the order resource is absent, so no header or data cell is
            // created for that column.
            if (deviceNumberOrder != -1)
            {
                headerRow.CreateCell(deviceNumberOrder).SetCellValue((string) Application.Current.Resources["GridDeviceNumberHeader"]);
            }

            if (gridDataIdOrder != -1)
            {
                headerRow.CreateCell(gridDataIdOrder).SetCellValue((string) Application.Current.Resources["GridDataIdHeader"]);
            }

            if (gridTestTimeOrder != -1)
            {
                headerRow.CreateCell(gridTestTimeOrder)
                    .SetCellValue((string) Application.Current.Resources["GridTestTimeHeader"]);
            }

            if (gridTemperatureOrder != -1)
            {
                headerRow.CreateCell(gridTemperatureOrder)
                    .SetCellValue((string) Application.Current.Resources["GridTemperatureHeader"]);
            }

            if (gridAlcoholLevelOrder != -1)
            {
                headerRow.CreateCell(gridAlcoholLevelOrder)
                    .SetCellValue((string) Application.Current.Resources["GridAlcoholLevelHeader"]);
            }

            if (gridTestResultOrder != -1)
            {
                headerRow.CreateCell(gridTestResultOrder).SetCellValue((string) Application.Current.Resources["GridTestResultHeader"]);
            }

            // This header is written only when the column is visible, matching the same check in
            // the data loop. Otherwise its index is left free for the shifted columns.
            if (showInitiativeOrPassiveColumn && gridTestResultPassiveOrRejectedOrder != -1)
            {
                headerRow.CreateCell(gridTestResultPassiveOrRejectedOrder).SetCellValue((string) Application.Current.Resources["GridTestResult_PassiveOrRejected_Header"]);
            }


            if (gridUnitOrder != -1)
            {
                headerRow.CreateCell(gridUnitOrder).SetCellValue((string) Application.Current.Resources["GridUnitHeader"]);
            }

            if (gridCarNumberOrder != -1)
            {
                headerRow.CreateCell(gridCarNumberOrder).SetCellValue((string) Application.Current.Resources["GridCarNumberHeader"]);
            }

            if (gridDrivingLicenseNumberOrder != -1)
            {
                headerRow.CreateCell(gridDrivingLicenseNumberOrder)
                    .SetCellValue((string) Application.Current.Resources["GridDrivingLicenseNumberHeader"]);
            }

            if (gridPolicOfDutyOrder != -1)
            {
                headerRow.CreateCell(gridPolicOfDutyOrder)
                    .SetCellValue((string) Application.Current.Resources["GridPolicOfDutyHeader"]);
            }

            // Latitude and longitude headers appear only for protocol types that
            // HasLongitudeAnLatitudeColumns accepts. The same test guards the data cells, so
            // headers and values stay paired.
            if (StaticHelper.HasLongitudeAnLatitudeColumns(_vm.SelectedProtocolType))
            {
                if (gridLatitudeOrder != -1)
                {
                    headerRow.CreateCell(gridLatitudeOrder).SetCellValue((string) Application.Current.Resources["GridLatitudeHeader"]);
                }

                if (gridLongitudeOrder != -1)
                {
                    headerRow.CreateCell(gridLongitudeOrder).SetCellValue((string) Application.Current.Resources["GridLongitudeHeader"]);
                }

                // The image column is further limited to ProtocolType.Model4, even among protocols
                // that have coordinates.
                if (_vm.SelectedProtocolType == ProtocolType.Model4)
                {
                    if (gridImageOrder != -1)
                    {
                        headerRow.CreateCell(gridImageOrder).SetCellValue((string) Application.Current.Resources["GridImageHeader"]);
                    }
                }
            }

            // Moves past the header row so the first record lands in row 1.
            rowIndex++;


            // Each record gets its own row, in the same order as the snapshot list, and uses the
            // same index and -1 rules as the header.
            foreach (var item in datas)
            {
                var row = sheet.CreateRow(rowIndex);

                //data row
                if (deviceNumberOrder != -1)
                {
                    row.CreateCell(deviceNumberOrder).SetCellValue(item.DeviceNumber);
                }

                if (gridDataIdOrder != -1)
                {
                    row.CreateCell(gridDataIdOrder).SetCellValue(item.DeviceDataId);
                }

                if (gridTestTimeOrder != -1)
                {
                    row.CreateCell(gridTestTimeOrder).SetCellValue(item.TestTime);
                }

                if (gridTemperatureOrder != -1)
                {
                    row.CreateCell(gridTemperatureOrder).SetCellValue(item.TemperatureDisplay);
                }

                if (gridAlcoholLevelOrder != -1)
                {
                    row.CreateCell(gridAlcoholLevelOrder).SetCellValue(item.AlcoholLevel);
                }

                // The shared converter is called directly with a null parameter and culture. When
                // it does not return a string, the result cell is left empty.
                var testResultStr = testResultConvert.Convert(item.TestResult, typeof(string), null, null) as string;

                if (testResultStr != null && gridTestResultOrder != -1)
                {
                    row.CreateCell(gridTestResultOrder).SetCellValue(testResultStr);
                }

                if (showInitiativeOrPassiveColumn)
                {
                    // The initiative/passive text is derived from the same TestResult value,
                    // through the second converter.
                    var iPMode = iPModeConvert.Convert(item.TestResult, typeof(string), null, null) as string;

                    if (iPMode != null && gridTestResultPassiveOrRejectedOrder != -1)
                    {
                        row.CreateCell(gridTestResultPassiveOrRejectedOrder).SetCellValue(iPMode);
                    }
                }

                if (gridUnitOrder != -1)
                {
                    row.CreateCell(gridUnitOrder).SetCellValue(item.UnitDisplay);
                }

                if (gridCarNumberOrder != -1)
                {
                    row.CreateCell(gridCarNumberOrder).SetCellValue(item.CarNumber);
                }

                if(gridDrivingLicenseNumberOrder != -1)
                {
                    row.CreateCell(gridDrivingLicenseNumberOrder).SetCellValue(item.DrivingLicenseNumber);
                }

                if (gridPolicOfDutyOrder != -1)
                {
                    row.CreateCell(gridPolicOfDutyOrder).SetCellValue(item.PolicOfDuty);
                }

                if (StaticHelper.HasLongitudeAnLatitudeColumns(_vm.SelectedProtocolType))
                {
                    if (gridLatitudeOrder != -1)
                    {
                        row.CreateCell(gridLatitudeOrder).SetCellValue(item.Latitude);
                    }

                    if (gridLongitudeOrder != -1)
                    {
                        row.CreateCell(gridLongitudeOrder).SetCellValue(item.Longitude);
                    }


                    if (_vm.SelectedProtocolType == ProtocolType.Model4)
                    {
                        // All image URIs are joined into one comma-separated cell, for example
                        // "a.jpg,b.jpg". The Any() check matters because Aggregate without a seed
                        // throws on an empty sequence.
                        if (item.ImageUris.Any() && gridImageOrder != -1)
                        {
                            row.CreateCell(gridImageOrder).SetCellValue(item.ImageUris.Aggregate((a, b) => a + ","+b));
                        }
                    }
                }

                rowIndex++;
            }

            // NPOI widths are in 1/256 of a character, so 5500 is roughly 21 characters and 3500
            // roughly 13. Widths are set by position, not by field, so they follow whatever column
            // the resources placed there. Column 1 keeps the default width.
            sheet.SetColumnWidth(0, 5500);
            sheet.SetColumnWidth(2, 5500);
            sheet.SetColumnWidth(3, 5500);
            sheet.SetColumnWidth(4, 3500);
            sheet.SetColumnWidth(5, 3500);
            sheet.SetColumnWidth(6, 5500);
            sheet.SetColumnWidth(7, 5500);
            sheet.SetColumnWidth(8, 4500);
            sheet.SetColumnWidth(9, 5500);

            return hssfworkbook;
        }

        //click ExportToPdfButton event
        //features: export data to pdf or export selected row to pdf and automatically open it after exported
        private void ExportToPdfButton_OnClick(object sender, RoutedEventArgs e)
        {
            // As with Excel, the button's Name decides between all rows and only the checked rows.
            var onlySelected = (sender as Button)?.Name == "ExportSelectedToPdfButton";

            var saveFileDialog = new SaveFileDialog
            {
                Filter = "pdf files(*.pdf)|*.pdf",
                FileName = string.Format("Alcohol Record DataExport {0:yy_MM_dd HH_mm_ss}.pdf", DateTime.Now),
                DefaultExt = "pdf",
                AddExtension = true,
                RestoreDirectory = true
            };

            var result = saveFileDialog.ShowDialog();

            if (!result.HasValue || !result.Value) return;

            // Builds the MigraDoc object model first. No file exists until the rendered PDF is
            // saved below.
            var document = CreateDocument(onlySelected);

            // The true argument asks the renderer for Unicode text encoding, which is needed to
            // embed non-Latin header and data text.
            var pdfRenderer = new PdfDocumentRenderer(true) {Document = document};

            // Rendering has to finish before PdfDocument is populated and can be saved. Exceptions
            // from building, rendering or saving are not caught here.
            pdfRenderer.RenderDocument();

            pdfRenderer.PdfDocument.Save(saveFileDialog.FileName);

            try
            {
                // Opens the saved PDF. A launch failure shows the same "export failed" message as
                // the Excel path.
                Process.Start(new ProcessStartInfo(saveFileDialog.FileName));
            }
            catch (Exception)
            {
                MessageBox.Show("找不到导出文件", "导出失败！");
            }
        }

        private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Reacts only when the double-clicked element is a ContentControl whose content is an
            // Image; any other sender is ignored.
            if (!(sender is ContentControl frameworkElement)) return;

            if (!(frameworkElement.Content is Image image)) return;

            try
            {
                // The image's Tag is treated as a file name relative to the image base folder,
                // joined with a backslash.
                var imagePath = string.Format("{0}\\{1}", StaticHelper.GetImageFolderBasePath(), image.Tag);

                var fileInfo = new FileInfo(imagePath);

                // A file that does not exist is ignored without any message. The error box appears
                // only when building the path or starting the viewer throws.
                if (fileInfo.Exists)
                {
                    Process.Start(new ProcessStartInfo(imagePath));
                }
            }
            catch (Exception)
            {
                MessageBox.Show("找不到图片", "打开失败！");
            }
        }

        private void SerialNumbersCombox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Column visibility follows the protocol type the view model currently holds:
            // coordinates, a group of four extra columns, and images each have their own
            // StaticHelper test.
            var protocolType = _vm.SelectedProtocolType;

            LongitudeColumn.Visibility = StaticHelper.HasLongitudeAnLatitudeColumns(protocolType)
                ? Visibility.Visible
                : Visibility.Collapsed;
            LatitudeColumn.Visibility = StaticHelper.HasLongitudeAnLatitudeColumns(protocolType)
                ? Visibility.Visible
                : Visibility.Collapsed;

            CrewIdColumn.Visibility = StaticHelper.IsIndiaColumn(protocolType)
                ? Visibility.Visible
                : Visibility.Collapsed;

            InspectorColumn.Visibility = StaticHelper.IsIndiaColumn(protocolType)
                ? Visibility.Visible
                : Visibility.Collapsed;

            TestLocationColumn.Visibility = StaticHelper.IsIndiaColumn(protocolType)
                ? Visibility.Visible
                : Visibility.Collapsed;

            DepartmentColumn.Visibility = StaticHelper.IsIndiaColumn(protocolType)
                ? Visibility.Visible
                : Visibility.Collapsed;


            // The grid shows the image column whenever HasImages accepts the protocol, while the
            // Excel export writes images only for Model4.
            ImageColumn.Visibility = StaticHelper.HasImages(protocolType) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Creates the static document.
        /// </summary>
        /// <param name="onlySelected"></param>
        Document CreateDocument(bool onlySelected)
        {
            // Create a new MigraDoc document
            var document = new Document
            {
                Info =
                {
                    Title = "",
                    Subject = "",
                    Author = ""
                }
            };

            // CultureInfo.Equals compares culture names, so only the neutral "th" and the exact
            // "pt-BR" match; a specific culture such as "th-TH" keeps the current font. Because
            // fontName is a field that is never reset, a font chosen here stays in effect for
            // later exports from the same view.
            if (Thread.CurrentThread.CurrentCulture.Equals(new CultureInfo("th")))
            {
                fontName = "Tahoma";
            }

            if (Thread.CurrentThread.CurrentCulture.Equals(new CultureInfo("pt-BR")))
            {
                fontName = "Helvetica";
            }

            // The styles must be defined before CreatePage, because the table refers to the
            // "Table" style by name.
            DefineStyles(document);

            CreatePage(document, onlySelected);

            return document;
        }


        // Defines the styles used in the document.
        /// <summary>
        /// Defines the styles.
        /// </summary>
        /// <param name="document">The document.</param>
        void DefineStyles(Document document)
        {
            // Get the predefined style Normal.
            document.Styles["Normal"].Font.Name = fontName;

            // Adds tab stops to the built-in Header and Footer styles. Nothing in this view adds
            // header or footer content.
            document.Styles["Header"].ParagraphFormat.AddTabStop("4cm", TabAlignment.Right);
            document.Styles["Footer"].ParagraphFormat.AddTabStop("4cm", TabAlignment.Center);

            // Define styles used in the table
            Style style = document.Styles.AddStyle("Table", "Normal");
            style.Font.Name = fontName;
            // 3.5 pt is very small; it lets up to thirteen columns fit across the page width.
            style.Font.Size = 3.5;

            // Define styles for numbers.
            Style styleNumbers = document.Styles.AddStyle("Reference", "Normal");
            styleNumbers.ParagraphFormat.SpaceBefore = "2mm";
            styleNumbers.ParagraphFormat.SpaceAfter = "2mm";
            styleNumbers.ParagraphFormat.TabStops.AddTabStop("4cm", TabAlignment.Right);
            document.Styles["Normal"].Font.Name = fontName;
        }


        /// <summary>
        /// Creates the dynamic page.
        /// </summary>
        /// <returns></returns>
        public PageSetup InitPage()
        {
            // Gives each export a fresh A4 page setup with MigraDoc's default orientation and
            // margins.
            PageSetup pageSetup = new PageSetup();
            pageSetup.PageFormat = PageFormat.A4;
            return pageSetup;
        }


        /// <summary>
        /// Creates the static content of the page.
        /// </summary>
        void CreatePage(Document document, bool onlySelected)
        {
            try
            {
                // All content goes into one section, so the table flows across pages within that
                // section.
                Section section = document.AddSection();
                section.PageSetup = InitPage();

                // Computed exactly as in ExportToWorkBook, so the PDF shifts its columns the same
                // way the Excel export does.
                var showInitiativeOrPassiveColumn =
                    Application.Current.Resources["GridTestResult_InitiativeOrPassiveColumn_Visibility"] is Visibility &&
                    (Visibility) Application.Current.Resources["GridTestResult_InitiativeOrPassiveColumn_Visibility"] ==
                    Visibility.Visible;

                Table table = section.AddTable();
                table.Style = "Table";
                // The blue border color is reused below for the header shading. Outer left and
                // right borders are drawn twice as thick as the inner lines.
                table.Borders.Color = new Color(0, 153, 204);
                table.Borders.Width = 0.25;
                table.Borders.Left.Width = 0.5;
                table.Borders.Right.Width = 0.5;
                table.Rows.LeftIndent = 0;

                // Before you can add a row, you must define the columns
                Column column = table.AddColumn("1.2cm");
                // Columns get fixed widths in a fixed sequence: 10 always, plus 1 for
                // initiative/passive and 2 for coordinates, up to 17 cm in total. Cells are
                // addressed by resource-derived indexes, so a field's width depends on which
                // position its resource points to.
                column.Format.Alignment = ParagraphAlignment.Center;
                column.Format.Font.Name = fontName;

                var dataIdCoumn = table.AddColumn("1cm");
                dataIdCoumn.Format.Alignment = ParagraphAlignment.Right;
                dataIdCoumn.Format.Font.Name = fontName;

                // Create the testTime column
                var testTimeColumn = table.AddColumn("1.8cm");
                testTimeColumn.Format.Alignment = ParagraphAlignment.Right;
                testTimeColumn.Format.Font.Name = fontName;

                // Create the temperature column
                var temperatureColumn = table.AddColumn("1.2cm");
                temperatureColumn.Format.Alignment = ParagraphAlignment.Right;
                temperatureColumn.Format.Font.Name = fontName;

                var alcoholLevelColumn = table.AddColumn("1.5cm");
                alcoholLevelColumn.Format.Alignment = ParagraphAlignment.Center;
                alcoholLevelColumn.Format.Font.Name = fontName;

                var testResultColumn = table.AddColumn("1.8cm");
                testResultColumn.Format.Alignment = ParagraphAlignment.Right;
                testResultColumn.Format.Font.Name = fontName;

                // The extra column is added only when visible. This keeps the column count equal
                // to the number of indexes the shifted orders expect.
                if (showInitiativeOrPassiveColumn)
                {
                    var testResultInitiativeOrPassiveColumn = table.AddColumn("1.5cm");
                    testResultInitiativeOrPassiveColumn.Format.Alignment = ParagraphAlignment.Center;
                    testResultInitiativeOrPassiveColumn.Format.Font.Name = fontName;
                }

                var unitColumn = table.AddColumn("1cm");
                unitColumn.Format.Alignment = ParagraphAlignment.Right;
                unitColumn.Format.Font.Name = fontName;


                var drivingLicenceCoumn = table.AddColumn("1.5cm");
                drivingLicenceCoumn.Format.Alignment = ParagraphAlignment.Right;
                drivingLicenceCoumn.Format.Font.Name = fontName;

                var polickDutyColumn = table.AddColumn("1.5cm");
                polickDutyColumn.Format.Alignment = ParagraphAlignment.Right;
                polickDutyColumn.Format.Font.Name = fontName;

                var carNumberColumn = table.AddColumn("1cm");
                carNumberColumn.Format.Alignment = ParagraphAlignment.Right;
                carNumberColumn.Format.Font.Name = fontName;

                // The coordinate columns exist only for protocols that have coordinates. Their
                // header and data cells are written under the same test, so they never index
                // columns that were not added.
                if (StaticHelper.HasLongitudeAnLatitudeColumns(_vm.SelectedProtocolType))
                {
                    var latitudeColumn = table.AddColumn("1cm");
                    latitudeColumn.Format.Alignment = ParagraphAlignment.Right;
                    latitudeColumn.Format.Font.Name = fontName;

                    var longtitudeColumn = table.AddColumn("1cm");
                    longtitudeColumn.Format.Alignment = ParagraphAlignment.Right;
                    longtitudeColumn.Format.Font.Name = fontName;
                }

                // Create the header of the table
                Row row = table.AddRow();
                // HeadingFormat marks this row as a heading, so MigraDoc repeats it at the top of
                // each page. The row-level bold and centered format is then overridden cell by
                // cell below.
                row.HeadingFormat = true;
                row.Format.Alignment = ParagraphAlignment.Center;
                row.Format.Font.Bold = true;
                row.Shading.Color = new Color(0, 153, 204);

                // Same one-based to zero-based conversion as in the Excel export. Here there is no
                // -1 check, so every order resource must exist and point inside the table's column
                // count.
                var deviceNumberOrder = ((int?)Application.Current.Resources["GridDeviceNumberOrder"] ?? 0) - 1;
                var gridDataIdOrder = ((int?)Application.Current.Resources["GridDataIdOrder"] ?? 0) - 1;
                var gridTestTimeOrder = ((int?)Application.Current.Resources["GridTestTimeOrder"] ?? 0) - 1;
                var gridTemperatureOrder = ((int?)Application.Current.Resources["GridTemperatureOrder"] ?? 0) - 1;
                var gridAlcoholLevelOrder = ((int?)Application.Current.Resources["GridAlcoholLevelOrder"] ?? 0) - 1;
                var gridTestResultOrder = ((int?)Application.Current.Resources["GridTestResultOrder"] ?? 0) - 1;

                var gridTestResultPassiveOrRejectedOrder =
                    ((int?)Application.Current.Resources["GridTestResult_PassiveOrRejected_Order"] ?? 0) - 1;
                // The same left shift for columns after the test result: subtract one when the
                // initiative/passive column is present, two when it is absent.
                var gridCarNumberOrder = ((int?)Application.Current.Resources["GridCarNumberOrder"] -
                                          (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;
                var gridUnitOrder = ((int?)Application.Current.Resources["GridUnitOrder"] -
                                     (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;
                var gridDrivingLicenseNumberOrder =
                    ((int?)Application.Current.Resources["GridDrivingLicenseNumberOrder"] -
                     (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;
                var gridPolicOfDutyOrder = ((int?)Application.Current.Resources["GridPolicOfDutyOrder"] -
                                            (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;
                var gridLatitudeOrder = ((int?)Application.Current.Resources["GridLatitudeOrder"] -
                                         (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;
                var gridLongitudeOrder = ((int?)Application.Current.Resources["GridLongitudeOrder"] -
                                          (showInitiativeOrPassiveColumn ? 1 : 2)) ?? -1;


                // Each header cell gets its text from a resource and is made non-bold,
                // left-aligned and bottom-aligned, which overrides the row defaults set above.
                row.Cells[deviceNumberOrder].AddParagraph((string) Application.Current.Resources["GridDeviceNumberHeader"]);
                row.Cells[deviceNumberOrder].Format.Font.Bold = false;
                row.Cells[deviceNumberOrder].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[deviceNumberOrder].VerticalAlignment = CellVerticalAlignment.Bottom;

                row.Cells[gridDataIdOrder].AddParagraph((string) Application.Current.Resources["GridDataIdHeader"]);
                row.Cells[gridDataIdOrder].Format.Font.Bold = false;
                row.Cells[gridDataIdOrder].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[gridDataIdOrder].VerticalAlignment = CellVerticalAlignment.Bottom;

                row.Cells[gridTestTimeOrder].AddParagraph((string) Application.Current.Resources["GridTestTimeHeader"]);
                row.Cells[gridTestTimeOrder].Format.Font.Bold = false;
                row.Cells[gridTestTimeOrder].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[gridTestTimeOrder].VerticalAlignment = CellVerticalAlignment.Bottom;

                row.Cells[gridTemperatureOrder]
                    .AddParagraph((string) Application.Current.Resources["GridTemperatureHeader"]);
                row.Cells[gridTemperatureOrder].Format.Font.Bold = false;
                row.Cells[gridTemperatureOrder].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[gridTemperatureOrder].VerticalAlignment = CellVerticalAlignment.Bottom;

                row.Cells[gridAlcoholLevelOrder]
                    .AddParagraph((string) Application.Current.Resources["GridAlcoholLevelHeader"]);
                row.Cells[gridAlcoholLevelOrder].Format.Font.Bold = false;
                row.Cells[gridAlcoholLevelOrder].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[gridAlcoholLevelOrder].VerticalAlignment = CellVerticalAlignment.Bottom;

                row.Cells[gridTestResultOrder].AddParagraph((string) Application.Current.Resources["GridTestResultHeader"]);
                row.Cells[gridTestResultOrder].Format.Font.Bold = false;
                row.Cells[gridTestResultOrder].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[gridTestResultOrder].VerticalAlignment = CellVerticalAlignment.Bottom;

                // The header text for the optional column is written only when that column was
                // actually added to the table.
                if (showInitiativeOrPassiveColumn)
                {
                    row.Cells[gridTestResultPassiveOrRejectedOrder]
                        .AddParagraph((string) Application.Current.Resources["GridTestResult_PassiveOrRejected_Header"]);
                    row.Cells[gridTestResultPassiveOrRejectedOrder].Format.Font.Bold = false;
                    row.Cells[gridTestResultPassiveOrRejectedOrder].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[gridTestResultPassiveOrRejectedOrder].VerticalAlignment = CellVerticalAlignment.Bottom;
                }


                row.Cells[gridUnitOrder].AddParagraph((string) Application.Current.Resources["GridUnitHeader"]);
                row.Cells[gridUnitOrder].Format.Font.Bold = false;
                row.Cells[gridUnitOrder].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[gridUnitOrder].VerticalAlignment = CellVerticalAlignment.Bottom;

                row.Cells[gridCarNumberOrder].AddParagraph((string) Application.Current.Resources["GridCarNumberHeader"]);
                row.Cells[gridCarNumberOrder].Format.Font.Bold = false;
                row.Cells[gridCarNumberOrder].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[gridCarNumberOrder].VerticalAlignment = CellVerticalAlignment.Bottom;

                row.Cells[gridDrivingLicenseNumberOrder]
                    .AddParagraph((string) Application.Current.Resources["GridDrivingLicenseNumberHeader"]);
                row.Cells[gridDrivingLicenseNumberOrder].Format.Font.Bold = false;
                row.Cells[gridDrivingLicenseNumberOrder].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[gridDrivingLicenseNumberOrder].VerticalAlignment = CellVerticalAlignment.Bottom;

                row.Cells[gridPolicOfDutyOrder].AddParagraph((string) Application.Current.Resources["GridPolicOfDutyHeader"]);
                row.Cells[gridPolicOfDutyOrder].Format.Font.Bold = false;
                row.Cells[gridPolicOfDutyOrder].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[gridPolicOfDutyOrder].VerticalAlignment = CellVerticalAlignment.Bottom;

                // The coordinate headers are written under the same protocol test that added their
                // columns.
                if (StaticHelper.HasLongitudeAnLatitudeColumns(_vm.SelectedProtocolType))
                {
                    row.Cells[gridLatitudeOrder].AddParagraph((string) Application.Current.Resources["GridLatitudeHeader"]);
                    row.Cells[gridLatitudeOrder].Format.Font.Bold = false;
                    row.Cells[gridLatitudeOrder].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[gridLatitudeOrder].VerticalAlignment = CellVerticalAlignment.Bottom;

                    row.Cells[gridLongitudeOrder].AddParagraph((string) Application.Current.Resources["GridLongitudeHeader"]);
                    row.Cells[gridLongitudeOrder].Format.Font.Bold = false;
                    row.Cells[gridLongitudeOrder].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[gridLongitudeOrder].VerticalAlignment = CellVerticalAlignment.Bottom;
                }

                // Takes a snapshot of the rows with the same selection filter as the Excel export;
                // an empty list produces a table with only the header row.
                var datas = _vm.TestDatas.ToList();

                if (onlySelected)
                {
                    datas = datas.Where(item => item.IsChecked).ToList();
                }

                // Fill the cells with data (Cell.AddParagraph adds a paragraph to the cell and returns it)
                foreach (var item in datas)
                {
                    // AddRow creates one cell per defined column, so every index used below must
                    // be smaller than the column count.
                    var dataRow = table.AddRow();

                    dataRow.Cells[deviceNumberOrder].AddParagraph(item.DeviceNumber);
                    dataRow.Cells[gridDataIdOrder].AddParagraph(item.DeviceDataId.ToString());
                    dataRow.Cells[gridTestTimeOrder].AddParagraph(item.TestTime);
                    dataRow.Cells[gridTemperatureOrder].AddParagraph(item.TemperatureDisplay);
                    dataRow.Cells[gridAlcoholLevelOrder].AddParagraph(item.AlcoholLevel);
                    var testResultStr = testResultConvert.Convert(item.TestResult, typeof(string), null, null) as string;
                    if (testResultStr != null)
                    {
                        dataRow.Cells[gridTestResultOrder].AddParagraph(testResultStr);
                    }

                    // Besides checking visibility, this guard makes sure the index is valid and
                    // within the header row's cell count, which equals the column count. Other
                    // columns have no such guard.
                    if (showInitiativeOrPassiveColumn && gridTestResultPassiveOrRejectedOrder != -1 &&
                        gridTestResultPassiveOrRejectedOrder < row.Cells.Count)
                    {
                        var iPMode = iPModeConvert.Convert(item.TestResult, typeof(string), null, null) as string;
                        if (iPMode != null)
                        {
                            dataRow.Cells[gridTestResultPassiveOrRejectedOrder].AddParagraph(iPMode);
                        }
                    }


                    dataRow.Cells[gridUnitOrder].AddParagraph(item.UnitDisplay);
                    dataRow.Cells[gridCarNumberOrder].AddParagraph(item.CarNumber);
                    dataRow.Cells[gridDrivingLicenseNumberOrder].AddParagraph(item.DrivingLicenseNumber);
                    dataRow.Cells[gridPolicOfDutyOrder].AddParagraph(item.PolicOfDuty);

                    if (StaticHelper.HasLongitudeAnLatitudeColumns(_vm.SelectedProtocolType))
                    {
                        // Coordinates are cut to their first six characters to fit the 1 cm
                        // columns, for example "31.230416" becomes "31.230". Shorter values are
                        // kept whole, and blank ones leave the cell empty.
                        if (!item.Latitude.IsNullOrWhiteSpace())
                        {
                            dataRow.Cells[gridLatitudeOrder]
                                .AddParagraph(item.Latitude.Length < 6 ? item.Latitude : item.Latitude.Substring(0, 6));
                        }

                        if (!item.Longitude.IsNullOrWhiteSpace())
                        {
                            dataRow.Cells[gridLongitudeOrder].AddParagraph(item.Longitude.Length < 6
                                ? item.Longitude
                                : item.Longitude.Substring(0, 6));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so failures while building the page reach
                // ExportToPdfButton_OnClick, which does not catch them.
                throw;
            }
        }

        /// <summary>
        /// The default PDF font. CreateDocument may replace it depending on the current culture,
        /// and DefineStyles and the column formats read it afterwards.
        /// </summary>
        private string fontName = "SimHei";
        /// <summary>
        /// Created with the view and used as its DataContext. Its TestDatas and
        /// SelectedProtocolType drive both the grid and the exports.
        /// </summary>
        private readonly DataHistoryViewModel _vm = new DataHistoryViewModel();


        /// <summary>
        /// These two converters turn TestResult into display text for both exports, outside of any
        /// binding.
        /// </summary>
        private IValueConverter iPModeConvert = new TestResultInitiativeOrPassiveTypeConverter();
        private IValueConverter testResultConvert = new TestResultTypeConverter();

        private void FrameworkElement_OnInitialized(object sender, EventArgs e)
        {
            // Only Image elements are handled; each one is passed to the UpdateImageElementByTag
            // extension as soon as it is initialized.
            if (!(sender is Image image)) return;

            image.UpdateImageElementByTag();
        }

        /// <summary>
        /// 表格序列  https://stackoverflow.com/questions/1051554/display-row-number-on-the-left-side-of-a-datagrid/1138386#1138386
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HistoryDataGrid_OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row's header shows "1". The number is
            // recomputed every time a row is loaded.
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // HistoryGrid.Items is the grid's current view, so items hidden by a filter are not
            // checked. Entries that are not TestData are skipped.
            foreach (var item in HistoryGrid.Items)
            {
                if (item is TestData data)
                {
                    data.IsChecked = true;
                }
            }

            // Refreshing the default view makes the grid read IsChecked again, so the new check
            // marks appear on screen.
            CollectionViewSource.GetDefaultView(HistoryGrid.ItemsSource).Refresh();
        }
    }
}
