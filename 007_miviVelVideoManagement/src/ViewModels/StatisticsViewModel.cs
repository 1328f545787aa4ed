/*
 * Lists the users who browsed one video, filtered by a search text, and exports every browser of
 * that video to an Excel file. Searching clears the list and loads page 0 for the current
 * SearchText, and ShowMore appends the next 20-user page for the same text. Export fetches the
 * full list through a separate call, so the file ignores both the search text and how many pages
 * were loaded. A null result from the client is shown as a connection-failure hint, and IsBusy
 * brackets each operation.
 */
using Microsoft.Win32;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.Models;
using miviVel.Video.Management.Utilities;

namespace miviVel.Video.Management.ViewModels
{
    public class StatisticsViewModel : ModalPageViewModel
    {
        /// <summary>
        /// Number of users requested per page, and also the divisor used to work out the next page
        /// index.
        /// </summary>
        private const int _pageSize = 20;

        private string _videoId;
        private readonly IUIManager _uiManager;

        private IvCloudClientManager _miviVelClientManager;

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            set
            {
                // Change notification is raised only when the text actually differs. The new text
                // is used by the next search or ShowMore and does not start a search by itself.
                if (_searchText != value)
                {
                    _searchText = value;
                    OnPropertyChanged(() => SearchText);
                }
            }
        }

        public string VideoName { get; set; }

        public ObservableCollection<BrowsedUserModel> UserList { get; set; }

        public ButtonCommand SearchCommand { get; set; }

        public ButtonCommand ShowMoreCommand { get; set; }

        public ButtonCommand ExportCommand { get; set; }

        public StatisticsViewModel(string viedoId, string videoName) : base()
        {
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();

            UserList = new ObservableCollection<BrowsedUserModel>();

            SearchCommand = new ButtonCommand(OnSearchAsync) { Description = "" };
            ShowMoreCommand = new ButtonCommand(OnExecuteShowMoreAsync) { Description = "" };
            ExportCommand = new ButtonCommand(OnExportAsync) { Description = "" };

            _videoId = viedoId;

            VideoName = videoName;
            // The initial search runs with SearchText still null, and OnSearchAsync is async void,
            // so the constructor returns before the results arrive.
            OnSearchAsync(null);
        }

        private async void OnSearchAsync(object obj)
        {
            IsBusy = true;

            // Clearing before the await makes the old results disappear at once. A new search
            // restarts at page 0, so this path does no Id filtering.
            UserList.Clear();

            var list = await _miviVelClientManager.GetVideoBrowsedUsersAsync(_videoId, SearchText, 0, _pageSize);

            if (list != null)
            {
                foreach (var item in list)
                {
                    UserList.Add(item);
                }
            }
            else
            {
                // On a null result the list stays empty after the clear above.
                _uiManager.ShowHintMessage("ConnectionFailure");
            }

            IsBusy = false;
        }

        private async void OnExecuteShowMoreAsync(object obj)
        {
            IsBusy = true;
            // The next page is the loaded count over 20, rounded up: 20 users ask for page 1, and
            // 30 users give 30/20 = 1 plus 1 = page 2.
            var nextPage = UserList.Count % _pageSize == 0 ? UserList.Count / _pageSize : UserList.Count / _pageSize + 1;
            var list = await _miviVelClientManager.GetVideoBrowsedUsersAsync(_videoId, SearchText, nextPage, _pageSize);
            if (list != null)
            {
                foreach (var item in list)
                {
                    // Users already present by Id are skipped, so overlap between pages does not
                    // duplicate rows. On a connection failure the existing rows are kept.
                    if (UserList.FirstOrDefault(x => x.Id == item.Id) == null)
                    {
                        UserList.Add(item);
                    }
                }
            }
            else
            {
                _uiManager.ShowHintMessage("ConnectionFailure");
            }

            IsBusy = false;
        }

        private async void OnExportAsync(object obj)
        {
            SaveFileDialog sfd = new SaveFileDialog()
            {
                Filter = "Excel|*.xls",
            };
            // The suggested file name is VideoName with each character from
            // Path.GetInvalidFileNameChars removed, so the save dialog starts with a name it can
            // accept.
            StringBuilder regexSearch = new StringBuilder(VideoName);
            foreach (char c in Path.GetInvalidFileNameChars()) //清除非法字符
            {
                regexSearch.Replace(c.ToString(), string.Empty);
            }
            sfd.FileName = regexSearch.ToString();
            if (sfd.ShowDialog() == true)
            {
                // Busy is raised only after the user confirms the dialog; cancelling leaves the
                // view model untouched.
                IsBusy = true;
                try
                {
                    ExcelBuilder excelBuilder = new ExcelBuilder();
                    List<IExcelRow> cells = new List<IExcelRow>();

                    // The default style uses 10.5 pt Arial, thin borders on all four sides and
                    // centred text.
                    var style = excelBuilder.CreateCellStyle();
                    var font = excelBuilder.CreateFont();
                    {
                        font.FontHeightInPoints = 10.5;
                        font.FontName = "Arial";
                        style.SetFont(font);
                    }
                    style.BorderLeft = BorderStyle.Thin;
                    style.BorderTop = BorderStyle.Thin;
                    style.BorderRight = BorderStyle.Thin;
                    style.BorderBottom = BorderStyle.Thin;
                    style.Alignment = HorizontalAlignment.Center;

                    excelBuilder.DefaultStyle = style;

                    // The header style repeats the default settings but has its own bold font.
                    var headerStyle = excelBuilder.CreateCellStyle();
                    var headerFont = excelBuilder.CreateFont();
                    {
                        headerFont.FontHeightInPoints = 10.5;
                        headerFont.FontName = "Arial";
                        headerFont.Boldweight = (short)FontBoldWeight.Bold;
                        headerStyle.SetFont(headerFont);
                    }
                    headerStyle.BorderLeft = BorderStyle.Thin;
                    headerStyle.BorderTop = BorderStyle.Thin;
                    headerStyle.BorderRight = BorderStyle.Thin;
                    headerStyle.BorderBottom = BorderStyle.Thin;
                    headerStyle.Alignment = HorizontalAlignment.Center;

                    // The number and group styles share the default font object. They differ from
                    // each other only in alignment, with group cells left-aligned for the
                    // user-group names.
                    var numberStyle = excelBuilder.CreateCellStyle();
                    {
                        numberStyle.SetFont(font);
                    }
                    numberStyle.BorderLeft = BorderStyle.Thin;
                    numberStyle.BorderTop = BorderStyle.Thin;
                    numberStyle.BorderRight = BorderStyle.Thin;
                    numberStyle.BorderBottom = BorderStyle.Thin;
                    numberStyle.Alignment = HorizontalAlignment.Center;

                    var groupStyle = excelBuilder.CreateCellStyle();
                    {
                        groupStyle.SetFont(font);
                    }
                    groupStyle.BorderLeft = BorderStyle.Thin;
                    groupStyle.BorderTop = BorderStyle.Thin;
                    groupStyle.BorderRight = BorderStyle.Thin;
                    groupStyle.BorderBottom = BorderStyle.Thin;
                    groupStyle.Alignment = HorizontalAlignment.Left;

                    // There are seven header columns, matching the seven cells written for each
                    // user row below and the seven entries of the width list passed to
                    // CreateSheet.
                    var headerRow = new ExcelRow();
                    {
                        headerRow.Add(new StringCell(TranslateHelper.Translate("OrderNumber"), headerStyle));
                        headerRow.Add(new StringCell(TranslateHelper.Translate("Account"), headerStyle));
                        headerRow.Add(new StringCell(TranslateHelper.Translate("Name"), headerStyle));
                        headerRow.Add(new StringCell(TranslateHelper.Translate("Telephone"), headerStyle));
                        headerRow.Add(new StringCell(TranslateHelper.Translate("Email"), headerStyle));
                        headerRow.Add(new StringCell(TranslateHelper.Translate("OnlineDuration"), headerStyle));
                        headerRow.Add(new StringCell(TranslateHelper.Translate("UserGroup"), headerStyle));
                    }
                    cells.Add(headerRow);

                    // The full browsed-user list is fetched inside the try, so a failure there
                    // also lands in the catch below.
                    var list = await _miviVelClientManager.GetVideoAllBrowsedUsersAsync(_videoId);
                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            var row = new ExcelRow();
                            {
                                // Index goes in as a numeric cell and online time as text: 45
                                // minutes becomes "45 " followed by the translated word for
                                // minutes.
                                row.Add(new DoubleCell(item.Index, numberStyle));
                                row.Add(new StringCell(item.Name));
                                row.Add(new StringCell(item.FullName));
                                row.Add(new StringCell(item.Phone));
                                row.Add(new StringCell(item.Email));
                                row.Add(new StringCell($"{item.OnlineMinutes} {TranslateHelper.Translate("Minutes")}"));
                                row.Add(new StringCell(item.UserGroupNames, groupStyle));
                            }
                            cells.Add(row);
                        }

                        excelBuilder.CreateSheet(cells, "Sheet1", new List<double?>() { null, null, null, null, null, null, null });
                        // Nothing is written to disk when the client returns null, and the success
                        // hint is shown only after the save.
                        excelBuilder.Save(sfd.FileName);

                        _uiManager.ShowHintMessage("ExportSuccess");

                    }
                    else
                    {
                        _uiManager.ShowHintMessage("ConnectionFailure");
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one from fetching the users or building the sheet,
                    // is logged in full and reported with the ExportFileOccupied hint.
                    Logger.WriteLineError($"OnExport Error:{ex}");
                    _uiManager.ShowHintMessage("ExportFileOccupied");
                }
                finally
                {
                    // This runs after success, after a connection failure and after an exception,
                    // so the busy state is cleared on each of these paths once it was set.
                    IsBusy = false;
                }
            }
        }
    }
}
