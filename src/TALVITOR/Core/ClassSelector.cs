/*
 * Drives a Unity registration popup. Each trainer button records a trainer id and opens the form.
 * There the user picks a role and whether they are outside Russia, then either a country or a
 * region and city, and for pupils a grade. Region and country lists load from the web once in
 * Start, and the city list reloads each time a region is picked. Each pick stores an id in a field
 * and unlocks the next control. The next-step button packs the stored fields into a
 * RegistrationWebhookForm and posts it; on completion the trainer id picks a class and the game
 * manager is started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrivaVex;
using PrivaVex.Managers;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace TALVITOR.Core
{
    /// <summary>
    /// The private snake_case fields take the request's field names and hold the values picked so
    /// far. ShowForm is the only reader and runs only when the next-step button is pressed, so a
    /// value from an earlier pick stays until it is overwritten.
    /// </summary>
    public class ClassSelector : MonoBehaviour
    {
        /// <summary>
        /// Shown and hidden by ShowWindow and CloseWindow, which also keep _windowOpened in step
        /// with it.
        /// </summary>
        [SerializeField] private GameObject registrationForm;
        [SerializeField] private GameObject registrationSecondStep;
        [SerializeField] private String scene1_4Name;
        [SerializeField] private String scene5_8Name;
        [SerializeField] private String scene9_11Name;

        /// <summary>
        /// Request URLs are built by plain string concatenation: mainUrl followed by the list path,
        /// and for cities also the region id.
        /// </summary>
        [SerializeField] private String mainUrl;
        [SerializeField] private String regionsUrl;
        [SerializeField] private String citiesUrl;
        [SerializeField] private String countriesUrl;

        [SerializeField] private int lessonId;
        /// <summary>
        /// Read at indexes 0, 1 and 2 when a trainer button is clicked, so it needs at least three
        /// entries; LoadScene maps only the ids 89, 90 and 91 to a class.
        /// </summary>
        [SerializeField] private int[] trainerId;

        [SerializeField] private Toggle isFromRussiaToggle;
        [SerializeField] private TMP_Dropdown regionsDropdown;
        [SerializeField] private TMP_Dropdown countriesDropdown;
        [SerializeField] private TMP_Dropdown citiesDropdown;
        [SerializeField] private TMP_Dropdown classDropdown;


        [SerializeField] private Button firstTrainer;
        [SerializeField] private Button secondTrainer;
        [SerializeField] private Button thirdTrainer;

        [SerializeField] private Button studentButton;
        [SerializeField] private Button parentButton;
        [SerializeField] private Button teacherButton;

        [SerializeField] private Button nextStepButton;
        [SerializeField] private Button closeButton;

        private SelectedRole _selectedRole;

        //API info
        private List<Region> _regions = new List<Region>();
        /// <summary>
        /// Each list is replaced by the deserialized response and sorted by name before its
        /// dropdown is filled in that same order, so a dropdown index is also an index into the
        /// list.
        /// </summary>
        private List<City> _cities = new List<City>();
        private List<Country> _countries = new List<Country>();
        private int id_lesson;
        private int id_trainer;
        private int grade;
        /// <summary>
        /// 1 when the toggle is on (country branch), 0 when it is off (region and city branch);
        /// ShowForm, SelectCountry and SelectCity branch on it.
        /// </summary>
        private int not_from_russia;
        private int id_country;
        private int id_region;
        private int id_city;
        private int[] grades;
        private string type;
        private string pass_type;

        // form bools
        private bool _roleSelected;
        private bool _isInRussiaSelected;
        private bool _regionSelected;
        private bool _citySelected;
        private bool _classSelected;
        private bool _countrySelected;
        private bool _windowOpened;
        /// <summary>
        /// Handle of the running city load, kept so SelectRegion can stop it before starting
        /// another.
        /// </summary>
        private Coroutine _citiesCoroutine;

        private void Start()
        {
            // The inspector value is copied once here, so changing lessonId after Start does not
            // change the request.
            id_lesson = lessonId;

            studentButton.onClick.AddListener((() => { SelectRole(SelectedRole.Student); }));
            parentButton.onClick.AddListener((() => { SelectRole(SelectedRole.Parent); }));
            teacherButton.onClick.AddListener((() => { SelectRole(SelectedRole.Teacher); }));


            // Each lambda reads trainerId at click time, not when the listener is added.
            firstTrainer.onClick.AddListener((() => { SelectGameplayClass(trainerId[0]); }));
            secondTrainer.onClick.AddListener((() => { SelectGameplayClass(trainerId[1]); }));
            thirdTrainer.onClick.AddListener((() => { SelectGameplayClass(trainerId[2]); }));


            // The dropdown listeners receive the chosen option index, not an id; the Select
            // methods turn it into an id through the matching list.
            isFromRussiaToggle.onValueChanged.AddListener(SelectIsFromRussia);
            regionsDropdown.onValueChanged.AddListener(SelectRegion);
            countriesDropdown.onValueChanged.AddListener(SelectCountry);
            citiesDropdown.onValueChanged.AddListener(SelectCity);
            classDropdown.onValueChanged.AddListener(SelectClass);
            closeButton.onClick.AddListener(CloseWindow);
            nextStepButton.onClick.AddListener(ShowForm);

            // Both loads run at the same time; the region and country dropdowns stay empty until
            // their responses arrive.
            StartCoroutine(GetRegions());
            StartCoroutine(GetCountries());
        }

        public void LoadScene()
        {
            // An id other than 89, 90 or 91 leaves selectedClass at whatever it held before.
            switch (id_trainer)
            {
                case 89:
                    CoreCL.Instance.selectedClass = TrainerNames.junior;
                    break;
                case 90:
                    CoreCL.Instance.selectedClass = TrainerNames.middle;
                    break;
                case 91:
                    CoreCL.Instance.selectedClass = TrainerNames.senior;
                    break;
            }


            // GetManager returns a base type, so the cast throws InvalidCastException if the
            // registered manager is another type. The manager's coroutine runs on this component,
            // so it stops if this object is destroyed or deactivated.
            var gameManager = (GameManager)CoreCL.Instance.GetManager(typeof(GameManager));
            StartCoroutine(gameManager.StartManager());
        }

        public void ShowWindow()
        {
            _windowOpened = true;
            registrationForm.SetActive(_windowOpened);
        }

        private void CloseWindow()
        {
            _windowOpened = false;
            registrationForm.SetActive(_windowOpened);
        }


        public void SelectGameplayClass(int classId)
        {
            id_trainer = classId;
            // The trainer id is stored before the form opens, so it is in place whenever the form
            // is submitted.
            ShowWindow();
        }

        public void SelectRole(SelectedRole role)
        {
            // All three buttons are reset to white first, so only the current role stays
            // highlighted.
            parentButton.GetComponent<Image>().color = Color.white;
            studentButton.GetComponent<Image>().color = Color.white;
            teacherButton.GetComponent<Image>().color = Color.white;

            switch (role)
            {
                case SelectedRole.Parent:
                    _selectedRole = SelectedRole.Parent;
                    type = "parent";
                    parentButton.GetComponent<Image>().color = new Color32(0, 200, 255, 255);
                    // The grade dropdown's parent is shown only for pupils; parents and teachers
                    // never see it.
                    classDropdown.transform.parent.gameObject.SetActive(false);
                    break;
                case SelectedRole.Student:
                    _selectedRole = SelectedRole.Student;
                    type = "pupil";
                    studentButton.GetComponent<Image>().color = new Color32(0, 200, 255, 255);
                    classDropdown.transform.parent.gameObject.SetActive(true);
                    break;
                case SelectedRole.Teacher:
                    _selectedRole = SelectedRole.Teacher;
                    type = "teacher";
                    teacherButton.GetComponent<Image>().color = new Color32(0, 200, 255, 255);
                    classDropdown.transform.parent.gameObject.SetActive(false);
                    break;
            }

            _roleSelected = true;
            isFromRussiaToggle.interactable = true;
            regionsDropdown.interactable = true;
            // Setting isOn to false fires onValueChanged only if the toggle was on. That reruns
            // SelectIsFromRussia(false) and shows the region and city panels; if it was already
            // off, the panels keep their current visibility.
            isFromRussiaToggle.isOn = false;
        }

        public void SelectIsFromRussia(bool value)
        {
            // Example: toggle on gives 1, hiding the region and city panels and showing the
            // country panel; toggle off gives 0 and the reverse.
            not_from_russia = value ? 1 : 0;
            countriesDropdown.interactable = true;
            regionsDropdown.transform.parent.gameObject.SetActive(!value);
            citiesDropdown.transform.parent.gameObject.SetActive(!value);
            countriesDropdown.transform.parent.gameObject.SetActive(value);
        }

        public void SelectCountry(int selectedValue)
        {
            // selectedValue indexes the sorted list, which matches the option order built in
            // GetCountries.
            id_country = _countries[selectedValue].id;
            countriesDropdown.captionText.gameObject.SetActive(true);
            classDropdown.interactable = true;
            // The next step unlocks here only on the country branch; on the region branch
            // SelectCity does it.
            if (not_from_russia == 1)
            {
                nextStepButton.interactable = true;
            }
        }

        public void SelectRegion(int selectedValue)
        {
            id_region = _regions[selectedValue].id;

            regionsDropdown.captionText.gameObject.SetActive(true);
            // The city caption is hidden because the city picked before belonged to the previous
            // region's list.
            citiesDropdown.captionText.gameObject.SetActive(false);
            citiesDropdown.interactable = true;
            // Every region change starts a new load and drops the one still running. The city
            // dropdown stays disabled until that load fills it.
            if (_citiesCoroutine != null)
                StopCoroutine(_citiesCoroutine);
            _citiesCoroutine = StartCoroutine(GetRegionCities(id_region));
        }

        public void SelectCity(int selectedValue)
        {
            id_city = _cities[selectedValue].id;

            citiesDropdown.captionText.gameObject.SetActive(true);
            classDropdown.interactable = true;
            // Picking a city enables the next step only when the inside-Russia branch is active.
            if (not_from_russia == 0)
            {
                nextStepButton.interactable = true;
            }
        }

        public void SelectClass(int selectedValue)
        {
            // The dropdown index is stored as is; ShowForm adds one, so index 0 is sent as grade
            // 1.
            grade = selectedValue;
            classDropdown.captionText.gameObject.SetActive(true);
            // Picking a grade unlocks the next step on either branch.
            nextStepButton.interactable = true;
        }

        IEnumerator GetRegions()
        {
            _regions.Clear();
            regionsDropdown.options.Clear();
            string url = mainUrl + regionsUrl;
            var manager = (PrivaVex.Managers.WebManager)CoreCL.Instance.GetManager(typeof(PrivaVex.Managers.WebManager));
            // The callback swaps in a new list. If deserialization gives null, the else branch
            // below puts back an empty list, so the dropdown stays empty and the loop does not
            // fail.
            yield return manager.GetDataFromCl(url, responseText =>
            {
                _regions = JsonConvert.DeserializeObject<List<Region>>(responseText);
            });
            if (_regions != null)
            {
                // Sort uses Region.CompareTo, which orders by name.
                _regions.Sort();
            }
            else
            {
                Debug.Log("no regions");
                _regions = new List<Region>();
            }

            foreach (var region in _regions)
            {
                var newOption = new TMP_Dropdown.OptionData();
                newOption.text = region.name;
                regionsDropdown.options.Add(newOption);
            }
        }

        IEnumerator GetRegionCities(int id)
        {
            _cities.Clear();
            citiesDropdown.interactable = false;
            citiesDropdown.options.Clear();
            // Example: with region id 12 the URL is mainUrl + citiesUrl + "12".
            string url = mainUrl + citiesUrl + id;
            var manager = (PrivaVex.Managers.WebManager)CoreCL.Instance.GetManager(typeof(PrivaVex.Managers.WebManager));
            yield return manager.GetDataFromCl(url, responseText =>
            {
                _cities = JsonConvert.DeserializeObject<List<City>>(responseText);
            });
            if (_cities != null)
            {
                _cities.Sort();
            }
            else
            {
                Debug.Log("no _cities");
                _cities = new List<City>();
            }

            foreach (var city in _cities)
            {
                var newOption = new TMP_Dropdown.OptionData();
                newOption.text = city.name;
                citiesDropdown.options.Add(newOption);
            }

            citiesDropdown.interactable = true;
        }

        IEnumerator GetCountries()
        {
            _countries.Clear();
            countriesDropdown.options.Clear();
            string url = mainUrl + countriesUrl;
            var manager = (PrivaVex.Managers.WebManager)CoreCL.Instance.GetManager(typeof(PrivaVex.Managers.WebManager));
            yield return manager.GetDataFromCl(url, responseText =>
            {
                _countries = JsonConvert.DeserializeObject<List<Country>>(responseText);
            });
            if (_countries != null)
            {
                // Sorting by Country.CompareTo keeps the dropdown alphabetical and aligned with
                // the indexes SelectCountry reads.
                _countries.Sort();
            }
            else
            {
                Debug.Log("no _countries");
                _countries = new List<Country>();
            }

            foreach (var country in _countries)
            {
                var newOption = new TMP_Dropdown.OptionData();
                newOption.text = country.name;
                countriesDropdown.options.Add(newOption);
            }
        }

        private void ShowForm()
        {
            // Only the fields of the active branch are set: region and city when not_from_russia
            // is 0, country when it is 1. The others keep whatever default the form type gives
            // them.
            var requestData = new RegistrationWebhookForm();
            requestData.id_lesson = id_lesson;
            requestData.id_trainer = id_trainer;
            requestData.type = type;
            requestData.not_from_russia = not_from_russia;
            switch (_selectedRole)
            {
                case SelectedRole.Parent:
                    requestData.pass_type = "self";
                    if (not_from_russia == 0)
                    {
                        requestData.id_region = id_region;
                        requestData.id_city = id_city;
                    }
                    else
                    {
                        requestData.id_country = id_country;
                    }

                    break;
                case SelectedRole.Student:
                    // Only pupils send pass_type "pupil" and a grade; parents and teachers send
                    // "self", and this method assigns them no grade.
                    requestData.pass_type = "pupil";
                    requestData.grade = grade + 1;
                    if (not_from_russia == 0)
                    {
                        requestData.id_region = id_region;
                        requestData.id_city = id_city;
                    }
                    else
                    {
                        requestData.id_country = id_country;
                    }

                    break;
                case SelectedRole.Teacher:
                    requestData.pass_type = "self";
                    if (not_from_russia == 0)
                    {
                        requestData.id_region = id_region;
                        requestData.id_city = id_city;
                    }
                    else
                    {
                        requestData.id_country = id_country;
                    }

                    break;
            }

            // grades always gets exactly one entry: the pupil's grade, or for other roles the
            // grade value the form started with.
            requestData.grades = new[] { requestData.grade };
            var manager = (PrivaVex.Managers.WebManager)CoreCL.Instance.GetManager(typeof(PrivaVex.Managers.WebManager));
            // OnRegistrationComplete is passed as the callback, so the scene change happens only
            // if RegistrationRequest invokes it.
            StartCoroutine(manager.RegistrationRequest(requestData, OnRegistrationComplete));
        }

        private void OnRegistrationComplete()
        {
            // The class selection and game manager start are kicked off before the form is hidden.
            LoadScene();
            CloseWindow();
        }

        [Serializable]
        public class Region : IComparable
        {
            public int id;
            public string name;
            public string image;

            /// <summary>
            /// Orders by name with string.CompareTo, which is culture-sensitive. Null or an object
            /// of another type returns 1, so this instance sorts after it.
            /// </summary>
            public int CompareTo(Object obj)
            {
                if (obj == null) return 1;

                var otherRegion = obj as Region;
                if (otherRegion != null)
                    return name.CompareTo(otherRegion.name);
                else
                    return 1;
            }
        }

        [Serializable]
        public class City : IComparable
        {
            public int id;
            public string name;
            public int region_id;
            public string image;

            /// <summary>
            /// Same name ordering as Region; region_id takes no part in the comparison.
            /// </summary>
            public int CompareTo(Object obj)
            {
                if (obj == null) return 1;

                var otherCity = obj as City;
                if (otherCity != null)
                    return name.CompareTo(otherCity.name);
                else
                    return 1;
            }
        }

        [Serializable]
        public class Country : IComparable
        {
            public int id;
            public string name;

            /// <summary>
            /// Same name ordering as Region and City.
            /// </summary>
            public int CompareTo(Object obj)
            {
                if (obj == null) return 1;

                var otherCountry = obj as Country;
                if (otherCountry != null)
                    return name.CompareTo(otherCountry.name);
                else
                    return 1;
            }
        }
    }
}
