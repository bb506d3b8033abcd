/*
 * Builds the add-in's ribbon when Revit starts and watches Revit's idle time for a key press.
 * OnStartup first hooks the Idling event and then creates one tab with three panels and six push
 * buttons. Each button is bound by full type name to a command class in this same assembly. Button
 * icons come from embedded PNG resources through GetImage, and tooltips go through the language
 * manager so they match the chosen language. OnShutdown only reports success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BrataVan
{
    /// <summary>
    /// Revit creates this class as the add-in's application entry and calls OnStartup once when
    /// loading it.
    /// </summary>
    public class BrataVanApp : IExternalApplication
    {
        /// <summary>
        /// The same tab name creates the tab and is the parent key for every panel, so all three
        /// panel calls must pass this exact value.
        /// </summary>
        private const string GaltarixTabName = "BrataVan";
        private const string PanelClassifier = "Classifier elements";
        private const string PanelCountElemnts = "Calculation Elements & Building Estimate";
        private const string PanelProgramSettings = "Settings program";

        /// <summary>
        /// Each button constant is passed as both the button's internal name and its visible label,
        /// and the embedded newline splits the label over two lines.
        /// </summary>
        private const string ClassifierMaterialsButton = "Classifier\nMaterials";
        private const string ClassifierServicesButton = "Classifier\nServices";
        private const string AllMaterialsButtonName = "Count\nMaterials";
        private const string AllWorksButtonName = "Count\nServices";
        private const string AllMaterialsAndWorksButtonName = "Calculation\nServices & Materials";

        private const string SettinsPanelButtonName = "Settings\nPanel";

        #region StartUp
        public Result OnStartup(UIControlledApplication application)
        {
            // The handler stays attached for the whole session, and Revit raises Idling repeatedly
            // whenever it has no other work to do.
            application.Idling += Application_Idling;

            CreateRibbonPanel(application);
            return Result.Succeeded;
        }
        #endregion

        #region ShutDown
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
        #endregion

        #region CreateRibbonPanel
        /// <summary>
        /// The order matters: the tab must exist before any panel names it, and panels and buttons
        /// appear in the order they are added.
        /// </summary>
        private void CreateRibbonPanel(UIControlledApplication application)
        {
            // Every button points at this assembly's file, and Revit loads the command class named
            // by the fourth argument from it when the button is clicked.
            string thisAssemblyPath = typeof(BrataVanApp).Assembly.Location;

            #region BH_Visability
            application.CreateRibbonTab(GaltarixTabName);

            var classifierPanel = application.CreateRibbonPanel(GaltarixTabName, PanelClassifier);
            // typeof(...).FullName ties the button to the command class at compile time, so
            // renaming or moving that class keeps the binding in step. The 16-pixel image is the
            // small icon and the 32-pixel one is the large icon.
            var classMatrButt = new PushButtonData(ClassifierMaterialsButton, ClassifierMaterialsButton, thisAssemblyPath, typeof(Commands.ClassifierMaterial.ClassifierMaterialCommand).FullName)
            {
                Image = GetImage("ClassifiersMaterial16.png"),
                LargeImage = GetImage("ClassifiersMaterial32.png"),
                ToolTip = Utils.UI.LanguageManager.GetMessageByLanguage("Класифікація матеріалів у моделі", "Classification of materials in the model")
            };
            classifierPanel.AddItem(classMatrButt);

            var classWokrButt = new PushButtonData(ClassifierServicesButton, ClassifierServicesButton, thisAssemblyPath, typeof(Commands.ClassifierService.ClassifierWorkCommand).FullName)
            {
                Image = GetImage("ClassifiersServic16.png"),
                LargeImage = GetImage("ClassifiersServic32.png"),
                ToolTip = Utils.UI.LanguageManager.GetMessageByLanguage("Класифікація послуг у моделі", "Classification of services in the model")
            };
            classifierPanel.AddItem(classWokrButt);

            var calculateElementsPanel = application.CreateRibbonPanel(GaltarixTabName, PanelCountElemnts);

            var calcMtrs = new PushButtonData(AllMaterialsButtonName, AllMaterialsButtonName, thisAssemblyPath, typeof(Commands.CountAllMaterials.CountAllMaterialsCommand).FullName)
            {
                Image = GetImage("AllMaterials16.png"),
                LargeImage = GetImage("AllMaterials32.png"),
                ToolTip = Utils.UI.LanguageManager.GetMessageByLanguage("Підрахунок класифікованих маттеріалів", "Calculation of classified materials")
            };

            #region Help
            calcMtrs.LongDescription = "Це ваша кастомна інструкція для команди, яка активується за допомогою F1.";
            // Help + Description + Link to the website
            calcMtrs.LongDescription = "Це ваша кастомна інструкція для команди, яка активується за допомогою F1.";
            // Each plain assignment replaces the earlier text, so the description shown is this
            // sentence followed by the two parts appended below.
            calcMtrs.LongDescription = "Натисніть F1 або клікніть тут, щоб перейти на сайт classifier-help.example";
            calcMtrs.LongDescription += "\n\nhttps://classifier-help.example"; // Додаємо посилання

            // Додаємо інструкцію, що користувач може скопіювати і вставити маршрут у браузер
            calcMtrs.LongDescription += "\n(або відкрийте браузер і скопіюйте посилання в адресний рядок)";
            #endregion

            var mtrsButton = calculateElementsPanel.AddItem(calcMtrs);

            var calcWorks = new PushButtonData(AllWorksButtonName, AllWorksButtonName, thisAssemblyPath, typeof(Commands.CountAllWorks.CountAllWorksCommand).FullName)
            {
                Image = GetImage("AllWorks16.png"),
                LargeImage = GetImage("AllWorks32.png"),
                ToolTip = Utils.UI.LanguageManager.GetMessageByLanguage("Підрахунок класифікованих робіт", "Calculation of classified works")
            };

            calculateElementsPanel.AddItem(calcWorks);

            var calcWorksAndMtrs = new PushButtonData(AllMaterialsAndWorksButtonName, AllMaterialsAndWorksButtonName, thisAssemblyPath, typeof(Commands.CountAllMaterialAndWork.CountAllMaterialsAndWorksCommand).FullName)
            {
                Image = GetImage("CountWokrAndMaterial16.png"),
                LargeImage = GetImage("CountWokrAndMaterial32.png"),
                ToolTip = Utils.UI.LanguageManager.GetMessageByLanguage("Підрахунок робіт та матеріалів", "Calculation of works and materials")
            };

            calculateElementsPanel.AddItem(calcWorksAndMtrs);

            // The settings button gets its own third panel, placed after the calculation panel
            // because panels appear in creation order.
            var settingsPanel = application.CreateRibbonPanel(GaltarixTabName, PanelProgramSettings);
            var settingsButton = new PushButtonData(SettinsPanelButtonName, SettinsPanelButtonName, thisAssemblyPath, typeof(Commands.UserAccountControl.UserSettingsCommand).FullName)
            {
                Image = GetImage("PanelSettings16.png"),
                LargeImage = GetImage("PanelSettings32.png"),
                ToolTip = Utils.UI.LanguageManager.GetMessageByLanguage("Налаштування програми", "Program settings")
            };
            settingsPanel.AddItem(settingsButton);
            #endregion
        }
        #endregion

        #region Idling + KeyDown + Revit_Links
        /// <summary>
        /// This handler polls the keyboard's current state instead of reacting to a key event. It
        /// acts only when the sender is a UIApplication, and it starts the browser on each idle
        /// call that finds Z held down. Any exception from Process.Start is caught and dropped, so
        /// the handler never throws back into Revit.
        /// </summary>
        private void Application_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (!(sender is UIApplication app))
                return;


            if (Keyboard.IsKeyDown(Key.Z))
            {
                // Тут ми вказуємо посилання, яке хочемо відкрити
                string url = "https://classifier-help.example";

                // Формуємо команду для відкриття посилання у браузері
                try
                {
                    // UseShellExecute = true hands the address to the shell, which opens it in the
                    // default browser. Without it, Process.Start would try to run the text as an
                    // executable file.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
                }
                catch (Exception)
                {
                }

            }

        }
        #endregion

        #region GetImage
        /// <summary>
        /// Loads an embedded PNG. The resource name is namespace + ".Content." + file, e.g.
        /// "BrataVan.Content.AllWorks16.png". The file must therefore sit in the Content folder as
        /// an embedded resource, and the name must match exactly, including case.
        /// </summary>
        private BitmapSource GetImage(string name)
        {
            string path = typeof(BrataVanApp).Namespace + ".Content." + name;
            // GetManifestResourceStream returns null when no resource matches the name, and that
            // stream is passed to the image unchanged.
            Stream imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
            BitmapImage image = new BitmapImage();
            // BeginInit and EndInit bracket the property setup, so the image is read from
            // StreamSource once, when EndInit runs.
            image.BeginInit();
            image.StreamSource = imageStream;
            image.EndInit();
            return image;
        }
        #endregion

    }
}
