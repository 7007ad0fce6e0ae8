using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NorvoVik.ViewCells;
using Xamarin.Forms;
using System.Threading.Tasks;
using NorvoVik.Formats;
using Acr.UserDialogs;
using NorvoVik.Models;

namespace NorvoVik
{
    public class AdvNovaSub : TMContentPage
    {
        AdvPageData _pageData;
        TMAdvList LV;
        string _nova;
        string _title;
        public AdvNovaSub(AdvPageData pageData, string title, string nova)
            : base(true)
        {
            _title = title;
            _nova = nova;
            _pageData = pageData;
            LoadToolBar();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadPage(_pageData);
        }
        /// <summary>
        /// Load the tool bar at the top of the page
        /// </summary>
        private async void LoadToolBar()
        {
            var SaveToolBar = new ToolbarItem
                {
                    Icon = "home.png",
                    Name = "Home",
                    Command = new Command(goHome)
                };
            ToolbarItems.Add(SaveToolBar);
        }
        private async void goHome()
        {
            await Navigation.PopToRootAsync();
        }
        /// <summary>
        /// Load the current page
        /// </summary>
        private async void LoadPage(AdvPageData pageData)
        {
            try
            {
                //loading bar
                using (var loading = UserDialogs.Instance.Loading("Loading", null, null, true))
                {
                    //format tittle
                    TMHeader Header = new TMHeader(true);
                    Header.Text = _title;
                    Title = _title;
                    //build content page
                    StackLayout layout = new TMStackLayout(true, true);

                    await Task.Run(() =>
                    {
                        try
                        {
                            object objA = _pageData.pageAdv;
                            List<string> objAds = objA.GetType().GetTypeInfo().GetDeclaredProperty(_nova).GetValue(objA).ToString().Split('\t').ToList();
                            object objAL = _pageData.pageAdvanceLabels;
                            List<string> labels = objAL.GetType().GetTypeInfo().GetDeclaredProperty(_nova).GetValue(objAL).ToString().Split('\t').ToList();
                            List<NameDateData> list = new List<NameDateData>();
                            for (int i = 0; i < labels.Count; i++)
                            {
                                if (labels[i] != "" && labels[i] != null)
                                {
                                    NameDateData data = new NameDateData();
                                    data.name = labels[i];
                                    if (data.name[data.name.Length-1] != ' ')
                                    { 
                                        data.date = TELDEVIAFunctions.RDate(objAds[i]);
                                    }
                                    data.id = i;
                                    var x = TELDEVIAFunctions.CheckChanges(new Changes() { TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = _nova, ItemNumber = data.id.ToString() });
                                    if (x != null)
                                    {
                                        data.color = Changes.ColorNotUploaded;
                                        if (x.Uploaded)
                                            data.color = Changes.ColorUploaded;
                                        data.date = x.Value;
                                    }
                                    list.Add(data);
                                }
                            }
                            LV = new TMAdvList();
                            LV.ItemTapped += LV_ItemTapped;
                            LV.ItemsSource = list;
                            layout.Children.Add(LV);
                        }
                        catch (Exception ex)
                        {
                            var x = ex.InnerException;
                            throw;
                        }
                    });                 
                    var Scout = new TMLabel(true);
                    Scout.FontAttributes = FontAttributes.Bold;
                    Scout.Text = pageData.pageScout.Name;
                    var stack = new TMStackLayout(true, true);
                    stack.Children.Add(Scout);
                    stack.Children.Add(Header);
                    stack.Children.Add(layout);
                    Content = stack;
                }
            }
            catch (Exception ex)
            {
                var x = ex.InnerException;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
        void button_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new AddScoutSpecialAward(_pageData));
        }
        private async void LV_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            NameDateData data = e.Item as NameDateData;
            if (data == null)
            {
                return;
            }
            if (data.color == Changes.ColorNotUploaded || data.color == Changes.ColorUploaded || data.date == "__/__/__")
            {
                Changes change = new Changes();
                change.Description = _title + " - " + data.name;
                change.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                change.Item = _nova;
                change.ItemNumber = data.id.ToString();
                change.Value = data.date;
                change.ScoutName = _pageData.pageScout.Name;
                string x = TELDEVIAFunctions.CheckRecordNumber(change.TELDEVIARecno);
                if (x != "")
                {
                    await DisplayAlert("Important", x, "OK");
                }
                else
                {
                    ShowPicker(change);
                }
                LV.SelectedItem = null;
            }
        }
        public void ShowPicker(Changes change)
        {
            Navigation.PushAsync(new datepicker(change));
        }
    }
}
