/*
 * Drives the registration form's ClassSelector and the lesson result and certificate flow against
 * a local LessonsServer. The game finds that server through the LESSONS_SERVER_URL environment
 * variable, which the constructor sets and Dispose clears along with GAME_PAGE_URL. Registration
 * builds the form controls and wires them into ClassSelector by field name. The tests click
 * buttons, set dropdown values and step the host for the requests to complete. They then compare
 * what the server recorded in Registrations, Results or FirstTaskMarks with the scene's state.
 */
using System;
using System.Linq;
using Example;
using PrivaVex;
using PrivaVex.Commands;
using PrivaVex.Managers;
using TALVITOR.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.MainScene;

namespace Game.Tests
{
    /// <summary>
    /// Against the lessons server stand-in, started on a free port; the game's requests for its
    /// host go there.
    /// </summary>
    public class WebTests : GameTest, IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own server and empty
        /// record lists.
        /// </summary>
        private readonly LessonsServer.LessonsServer _server = new LessonsServer.LessonsServer();

        /// <summary>
        /// Set before any Boot call, so the requests the game makes go to this server.
        /// </summary>
        public WebTests() => Environment.SetEnvironmentVariable("LESSONS_SERVER_URL", _server.Url);

        public void Dispose()
        {
            _server.Dispose();
            // Cleared so a later test does not start with this test's server or page URL.
            Environment.SetEnvironmentVariable("LESSONS_SERVER_URL", null);
            Environment.SetEnvironmentVariable("GAME_PAGE_URL", null);
        }

        private class Form
        {
            public GameObject Window;
            public Button[] Trainers;
            public Button Student, Parent, Teacher, Next;
            public Toggle Abroad;
            public TMP_Dropdown Regions, Cities, Countries, Grades;
        }

        /// <summary>
        /// Each dropdown sits inside a parent named after it plus "Group"; the abroad test checks
        /// that parent's visibility. The caption text is assigned so the dropdown has somewhere to
        /// show the chosen option.
        /// </summary>
        private static TMP_Dropdown Dropdown(Transform parent, string name)
        {
            var dropdown = Child(Child(parent, name + "Group").transform, name, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            dropdown.captionText = Child(dropdown.transform, "Caption", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            return dropdown;
        }

        private static Form Registration(MainScene scene)
        {
            var t = scene.AdditionalWindows.transform;
            var form = new Form
            {
                Window = Child(t, "RegistrationForm"),
                Trainers = new[] { "First", "Second", "Third" }.Select(n => Button(t, n)).ToArray(),
                Student = Button(t, "Student"), Parent = Button(t, "Parent"), Teacher = Button(t, "Teacher"), Next = Button(t, "Next"),
                Abroad = Child(t, "NotFromRussia", typeof(Toggle)).GetComponent<Toggle>(),
                Regions = Dropdown(t, "Regions"), Cities = Dropdown(t, "Cities"), Countries = Dropdown(t, "Countries"), Grades = Dropdown(t, "Grades"),
            };
            // Next starts disabled; the tests click it only after a trainer, a role and a location
            // have been chosen.
            form.Next.interactable = false;
            // Grades get the options "1" to "11", so index 4 selects "5", which the first test
            // expects as grade 5.
            form.Grades.options.AddRange(Enumerable.Range(1, 11).Select(g => new TMP_Dropdown.OptionData { text = g.ToString() }));
            // Fields are set by name. trainerId pairs with the trainer buttons in order: the
            // first, second and third buttons send 89, 90 and 91. lessonId 7 comes back as
            // id_lesson.
            Child(t, "ClassSelector").AddComponent<ClassSelector>()
                .Set("registrationForm", form.Window).Set("registrationSecondStep", Child(t, "SecondStep"))
                .Set("mainUrl", "https://lessons.example/api/v1/").Set("regionsUrl", "regions")
                .Set("citiesUrl", "cities?region_id=").Set("countriesUrl", "countries")
                .Set("lessonId", 7).Set("trainerId", new[] { 89, 90, 91 })
                .Set("isFromRussiaToggle", form.Abroad).Set("regionsDropdown", form.Regions).Set("countriesDropdown", form.Countries)
                .Set("citiesDropdown", form.Cities).Set("classDropdown", form.Grades)
                .Set("firstTrainer", form.Trainers[0]).Set("secondTrainer", form.Trainers[1]).Set("thirdTrainer", form.Trainers[2])
                .Set("studentButton", form.Student).Set("parentButton", form.Parent).Set("teacherButton", form.Teacher)
                .Set("nextStepButton", form.Next).Set("closeButton", Button(t, "Close"));
            return form;
        }

        private static string[] Options(TMP_Dropdown dropdown) => dropdown.options.Select(o => o.text).ToArray();

        [Fact]
        public void APupilRegistersFromTheSortedListsAndTheChosenTrainerStarts()
        {
            Form form = null;
            // The callback builds the form and adds a LoadGame block that only records a marker,
            // before the scene starts.
            var scene = Boot(TrainerNames.classSelectorRegister, s =>
            {
                form = Registration(s);
                Play(s, "LoadGame", Marker(s, "game loaded"));
            });
            // Regions and countries are loaded from the server at boot and are expected in sorted
            // order.
            Assert.Equal(new[] { "Москва", "Новосибирская область", "Республика Татарстан", "Санкт-Петербург" }, Options(form.Regions));
            Assert.Equal(new[] { "Армения", "Беларусь", "Казахстан", "Узбекистан" }, Options(form.Countries));
            // Marks are cleared so that only the ones recorded after registration are compared at
            // the end.
            Mark.Marks.Clear();

            Click(form.Trainers[1]);
            // Choosing a trainer alone leaves the registration window open.
            Assert.True(form.Window.activeSelf);
            Click(form.Student);
            form.Regions.value = 2;
            // One step lets the cities request for the third region complete.
            Host.Step();
            Assert.Equal(new[] { "Альметьевск", "Казань", "Набережные Челны" }, Options(form.Cities));
            form.Cities.value = 1;
            form.Grades.value = 4;
            Click(form.Next);
            // Several steps give the registration request and its response time to finish.
            Host.Step(3);

            var (session, sent) = _server.Registrations.Single();
            // Traced values: grade 5 comes from index 4 and also appears as the only entry of
            // grades. Region 16 and city 3 are the server's ids for the chosen entries. A student
            // sends "pupil" as both type and pass_type. Inside Russia, not_from_russia and
            // id_country are 0.
            Assert.Equal(new object[] { 7, 90, "pupil", "pupil", 5, 5, 0, 16, 3, 0 },
                new object[] { (int)sent["id_lesson"], (int)sent["id_trainer"], (string)sent["type"], (string)sent["pass_type"],
                    (int)sent["grade"], (int)sent["grades"][0], (int)sent["not_from_russia"], (int)sent["id_region"], (int)sent["id_city"], (int)sent["id_country"] });
            // The session id returned by the server is kept on the Web object, and the second
            // trainer becomes "middle" both there and in the flowchart variable.
            Assert.Equal(session, scene.Web.Get<string>("SessionID"));
            Assert.Equal("middle", scene.Web.Get<CLWebhookFormRequest>("_clWebhookFormRequest").trainer_name);
            Assert.Equal("middle", scene.Flowchart.GetVariable("SelectedClass").Value);
            // LoadGame ran exactly once after registration.
            Assert.Equal(new[] { "game loaded" }, Mark.Marks);
            Assert.False(form.Window.activeSelf);
        }

        [Fact]
        public void AParentRegistersWithACityOfTheLastRegionPickedAndAfterAFailedTryAgain()
        {
            Form form = null;
            Boot(TrainerNames.classSelectorRegister, s => form = Registration(s));
            Click(form.Trainers[2]);
            Click(form.Parent);
            form.Regions.value = 1;
            // Two regions are picked in a row, and the cities must be those of the last one.
            form.Regions.value = 2;
            Host.Step();
            Assert.Equal(new[] { "Альметьевск", "Казань", "Набережные Челны" }, Options(form.Cities));
            form.Cities.value = 1;
            // With the variable pointing at port 1, this submit is expected to fail, leaving the
            // window open for a second try.
            Environment.SetEnvironmentVariable("LESSONS_SERVER_URL", "http://127.0.0.1:1");
            Click(form.Next);
            Host.Step(3);
            Assert.True(form.Window.activeSelf);
            Environment.SetEnvironmentVariable("LESSONS_SERVER_URL", _server.Url);
            Click(form.Next);
            Host.Step(3);

            Assert.False(form.Window.activeSelf);
            // Single confirms that only the retry reached the server.
            var sent = _server.Registrations.Single().Value;
            // A parent sends pass_type "self". Region index 2 and city index 1 give the same ids,
            // 16 and 3, as in the pupil test.
            Assert.Equal(new object[] { 91, "parent", "self", 16, 3 },
                new object[] { (int)sent["id_trainer"], (string)sent["type"], (string)sent["pass_type"], (int)sent["id_region"], (int)sent["id_city"] });
        }

        [Fact]
        public void OutsideRussiaTheCountryReplacesRegionAndCity()
        {
            Form form = null;
            Boot(TrainerNames.classSelectorRegister, s => form = Registration(s));
            Click(form.Trainers[0]);
            Click(form.Teacher);
            // Ticking the abroad toggle hides the region and city groups and shows the country
            // group.
            Click(form.Abroad);
            Assert.False(form.Regions.transform.parent.gameObject.activeSelf);
            Assert.False(form.Cities.transform.parent.gameObject.activeSelf);
            Assert.True(form.Countries.transform.parent.gameObject.activeSelf);
            form.Countries.value = 2;
            Click(form.Next);
            Host.Step(3);

            var sent = _server.Registrations.Single().Value;
            // A teacher sends grade 0. Abroad, not_from_russia is 1 and the country id comes from
            // index 2, while region and city are sent as 0.
            Assert.Equal(new object[] { 89, "teacher", "self", 0, 1, 398, 0, 0 },
                new object[] { (int)sent["id_trainer"], (string)sent["type"], (string)sent["pass_type"], (int)sent["grade"],
                    (int)sent["not_from_russia"], (int)sent["id_country"], (int)sent["id_region"], (int)sent["id_city"] });
        }

        /// <summary>
        /// The server opens a lesson and returns a page URL ending in "?session_id=" plus the id;
        /// the text after the only '=' is taken as the session. GAME_PAGE_URL must be set before
        /// Boot. The Certificate block runs OpenCertificateCommand.
        /// </summary>
        private MainScene Lesson(BuildType buildType, out string session)
        {
            var page = _server.OpenLesson();
            session = page.Split('=')[1];
            Environment.SetEnvironmentVariable("GAME_PAGE_URL", page);
            return Boot(TrainerNames.junior, s => Play(s, "Certificate", s.Command<OpenCertificateCommand>()), buildType);
        }

        [Fact]
        public void ANormalBuildSendsTheResultOfItsSessionOpensTheCertificateAndQuits()
        {
            var scene = Lesson(BuildType.Normal, out var session);
            // Nine stars are expected to be reported as score 2.
            scene.GameManager.AddStars(9);
            Send(scene, "Certificate");
            Assert.True(Host.RunUntil(() => Application.QuitRequested, 2));

            var result = _server.Results[session];
            // The result also reports one attempt, the "junior" trainer and time_spent equal to
            // the whole part of Time.time.
            Assert.Equal(new object[] { 2, 1, "junior", (int)Time.time },
                new object[] { (int)result["score"], (int)result["attempts_num"], (string)result["trainer_name"], (int)result["time_spent"] });
            // The certificate link carries both the session id and the score.
            Assert.Equal(new[] { $"https://lessons.example/certificate/{session}?score=2" }, Application.OpenedUrls);
        }

        [Fact]
        public void AResultTheServerRefusesOpensNoCertificateButTheGameStillQuits()
        {
            // An unknown session id makes the server refuse the result.
            Environment.SetEnvironmentVariable("GAME_PAGE_URL", LessonsServer.LessonsServer.PageUrl + "?session_id=unknown");
            var scene = Boot(TrainerNames.junior, s => Play(s, "Certificate", s.Command<OpenCertificateCommand>()), BuildType.Normal);
            Send(scene, "Certificate");
            Assert.True(Host.RunUntil(() => Application.QuitRequested, 2));
            Assert.Empty(Application.OpenedUrls);
        }

        [Fact]
        public void OtherBuildsQuitWithoutSendingTheResult()
        {
            var scene = Lesson(BuildType.WebExternalBuildWithBrotli, out _);
            Send(scene, "Certificate");
            // For this build type, quitting is requested at once, without stepping the host.
            Assert.True(Application.QuitRequested);
            Host.Step(3);
            // Stepping afterwards shows that no result was sent and no URL was opened.
            Assert.Empty(_server.Results);
            Assert.Empty(Application.OpenedUrls);
        }

        [Fact]
        public void FirstTaskMarkReachesTheServerUnderTheSessionAndDataRequestsHandOnTheBody()
        {
            var scene = Lesson(BuildType.Normal, out var session);
            scene.Web.MarkFirstTask();
            string countries = null;
            // GetDataFromCl passes the raw response body to the callback.
            scene.Web.StartCoroutine(scene.Web.GetDataFromCl("https://lessons.example/api/v1/countries", body => countries = body));
            Host.Step(2);

            // The first-task mark is stored under the session taken from the page URL.
            Assert.Equal(1, (int)_server.FirstTaskMarks[session]["firstTask"]);
            Assert.Contains("\"id\":398", countries);
        }
    }
}
