/*
 * Loads a classifier tree from a JSON file beside the assembly and shows it as an expandable flat
 * list. The list starts with the top-level entries. Selecting an entry inserts its children
 * directly beneath it, or removes them if they are already shown.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrataVan.Utils.UI;
using Newtonsoft.Json;

namespace BrataVan.Commands.ClassifierOnline.View
{
    public partial class MaterialClassifierWindow : Window
    {
        public ObservableCollection<MaterialItem> AllItems { get; set; }
        public ObservableCollection<MaterialItem> CurrentItems { get; set; }
        public MaterialItem CurrentSelectedItem { get; set; }

        public MaterialClassifierWindow()
        {
            InitializeComponent();

            LoadData();
            LoadInitialItems();

            this.DataContext = this;
        }

        private void LoadData()
        {
            // The file is read from Content\Data next to the plugin assembly. A missing file or
            // malformed JSON throws out of the constructor, so the window is never created.
            string jsonPath = Path.Combine(Path.GetDirectoryName(typeof(MaterialClassifierWindow).Assembly.Location), "Content", "Data", "CpvLocalReserv.json");

            Data root = JsonConvert.DeserializeObject<Data>(File.ReadAllText(jsonPath));

            AllItems = new ObservableCollection<MaterialItem>(root.data);
        }

        private void LoadInitialItems()
        {
            // Only entries whose CodeParentElement equals this fixed code form the starting list.
            // ItemsSource is set directly here, not through the DataContext binding.
            CurrentItems = new ObservableCollection<MaterialItem>(AllItems.Where(item => item.CodeParentElement == "47000000-6"));
            listView.ItemsSource = CurrentItems;
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CurrentSelectedItem = (MaterialItem)((ListView)sender).SelectedItem;
            if (CurrentSelectedItem != null)
            {
                LoadChildItems(CurrentSelectedItem.Code);
            }
        }

        private void LoadChildItems(string code)
        {
            var children = AllItems
                .Where(item => item.CodeParentElement == code)
                .OrderBy(item => item.RowNumber)
                .ToList();
            
            // Children come in RowNumber order. Children not yet shown are inserted one after
            // another right below the selected entry: an entry at index 2 with children A and B
            // puts A at 3 and B at 4. Children already shown are removed instead, so selecting the
            // entry again hides them.
            if (children.Any())
            {
                int currentIndex = CurrentItems.IndexOf(CurrentSelectedItem);
                foreach (var child in children)
                {
                    if (!CurrentItems.Contains(child))
                    {
                        CurrentItems.Insert(currentIndex + 1, child);
                        currentIndex++;
                    }
                    else
                    {
                        CurrentItems.Remove(child);
                    }
                }
            }
            else
            {
                // An entry with no children shows an error message and leaves the list unchanged.
                var message = LanguageManager.GetMessageByLanguage("Останій елемент в списку", "Last element in list");
                DialogManager.ShowErrorMessage(this, message);
            }
        }
    }

    public class Data
    {
        /// <summary>
        /// Root of the JSON document; its data list becomes AllItems.
        /// </summary>
        public List<MaterialItem> data { get; set; }
    }

    public class MaterialItem
    {
        public int RowNumber { get; set; }
        public string Code { get; set; }
        public string DescriptionUA { get; set; }
        public string DescriptionEN { get; set; }
        public int ElementNestingLevel { get; set; }
        public string CodeParentElement { get; set; }
        public string ParentElement { get; set; }
        public double PriceUAH { get; set; }
        public string Unit { get; set; }
        public List<MaterialItem> Materials { get; set; }
    }
}
