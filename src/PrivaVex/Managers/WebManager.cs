/*
 * Connects the game to the lesson web service. It keeps a session ID, taken from the page URL's
 * query in a Normal build, a fixed value in other builds, or the registration response, and copies
 * it into a webhook form with score, attempt count and trainer name. RegistrationRequest posts the
 * questionnaire and raises _registrationComplete, which WaitForSessionIdGeneration polls every
 * frame. At the end, Webhook posts the score and play time, and the response feeds OpenURLAndQuit,
 * which opens the certificate link and quits. Other posts go out as JSON through SendRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace PrivaVex.Managers
{
    public class WebManager : ManagerCL
    {
        /// <summary>
        /// Stays false until a registration succeeds, so a failed request keeps
        /// WaitForSessionIdGeneration waiting.
        /// </summary>
        private bool _registrationComplete;
        [SerializeField] private string TOKEN = "YOUR_API_TOKEN";

        private CLWebhookFormRequest _clWebhookFormRequest;
        private string SessionID;

        /// <summary>
        /// Score that is sent until Webhook replaces it with CoreCL's current score.
        /// </summary>
        [SerializeField, Range(0, 4)] private int defaultScore = 3;

        private string _lastResponse;
        internal string CertificateUrl;

        [SerializeField] private string helpUrl;
        [SerializeField] private string helpDialogUrl;
        
        private const string LESSON_URL = "https://lessons.example/trainer/";
        public const string SESSION_ID_PARAM = "session_id";
        [SerializeField] private List<Link> _certificateLinks = new List<Link>();

        /// <summary>
        /// In a Normal build with no session_id in the page URL, SessionID keeps whatever value it
        /// already had.
        /// </summary>
        public override IEnumerator Init(CoreCL core)
        {
            yield return base.Init(core);
            if (CoreCL.Instance.buildType == BuildType.Normal)
            {
                GetSessionIdFromUrl();
            }
            else
            {
                SessionID = "f7875a72-542d-4b54-8c68-563908f90842";
            }
            _clWebhookFormRequest.session_id = SessionID;
            _clWebhookFormRequest.attempts_num = 1;
            _clWebhookFormRequest.score = defaultScore;
            _clWebhookFormRequest.trainer_name = CoreCL.Instance.selectedClass.ToString();
            _clWebhookFormRequest.additional_info = "";
            yield return base.Init(core);
        }

        public IEnumerator WaitForSessionIdGeneration()
        {
            while (!_registrationComplete)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        internal IEnumerator RegistrationRequest(RegistrationWebhookForm registrationForm, Action onComplete)
        {
            // Reset first so waiters block for the whole request, including a retry after a
            // failure.
            _registrationComplete = false;
            string url = "https://lessons.example/api/v1/save-questionary";
            string json = JsonUtility.ToJson(registrationForm);
            byte[] jsonToSend = Encoding.UTF8.GetBytes(json);
            UnityWebRequest request = new UnityWebRequest(url, "POST");
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Authorization", "Bearer " + TOKEN);
            request.uploadHandler = new UploadHandlerRaw(jsonToSend) { contentType = "application/json" };

            yield return request.SendWebRequest();
            // A failed registration stores nothing and leaves the form open for another try.
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Registration failed: " + request.error);
                yield break;
            }
            var result = JsonUtility.FromJson<RegistrationRequestForm>(request.downloadHandler.text);
            SessionID = result.session_id;
            _clWebhookFormRequest.session_id = SessionID;
            // Trainer ids 89, 90 and 91 map to junior, middle and senior. Any other id keeps the
            // name set from the selected class.
            switch (registrationForm.id_trainer)
            {
                case 89:
                    _clWebhookFormRequest.trainer_name = "junior";
                    break;
                case 90:
                    _clWebhookFormRequest.trainer_name = "middle";
                    break;
                case 91:
                    _clWebhookFormRequest.trainer_name = "senior";
                    break;
            }

            _registrationComplete = true;
            Debug.Log("session id: " + SessionID);
            onComplete?.Invoke();
        }



        /// <summary>
        /// The response body is passed on whatever the request result.
        /// </summary>
        internal IEnumerator GetDataFromCl(string url, Action<string> onMessageReceived)
        {
            UnityWebRequest request = UnityWebRequest.Get(url);
            Debug.Log("ждем респонс от " + request.url);
            yield return request.SendWebRequest();
            onMessageReceived(request.downloadHandler.text);
            Debug.Log("респонс получен " + request.downloadHandler.text);
        }

        /// <summary>
        /// Resets the form to the same values Init sets, using the current SessionID. This also
        /// overwrites a trainer name that registration set.
        /// </summary>
        public void StartWebLogic()
        {
            _clWebhookFormRequest.session_id = SessionID;
            _clWebhookFormRequest.attempts_num = 1;
            _clWebhookFormRequest.score = defaultScore;
            _clWebhookFormRequest.trainer_name = CoreCL.Instance.selectedClass.ToString();
            _clWebhookFormRequest.additional_info = "";
        }

        public void MarkFirstTask()
        {
            MarkFirstTaskRequest req = new MarkFirstTaskRequest() { session_id = SessionID, firstTask = 1};
            SendRequest(req, "https://lessons.example/trainer/markFirstTask", "POST", output => { Debug.Log(output); });
        }

        /// <summary>
        /// Outside a Normal build the game quits without contacting the server.
        /// </summary>
        public void Webhook()
        {
            if (CoreCL.Instance.buildType != BuildType.Normal)
            {
                CoreCL.Instance.Quit();
                return;
            }

            // Play time is whole seconds of unscaled time since start-up, truncated, so 125.8
            // becomes 125.
            _clWebhookFormRequest.time_spent = (int)Time.unscaledTime;
            _clWebhookFormRequest.score = CoreCL.Instance.GetScore();
            Debug.Log("Имя:" + _clWebhookFormRequest.trainer_name + "Счёт " + _clWebhookFormRequest.score +
                "Сессия:" + _clWebhookFormRequest.session_id + "Попытки" + _clWebhookFormRequest.attempts_num + "Доп инфо: " + _clWebhookFormRequest.additional_info +
                "Время: " + _clWebhookFormRequest.time_spent);
            // Quitting happens in the response callback, so the game stays open until the webhook
            // answers or fails.
            SendRequest(_clWebhookFormRequest, "https://lessons.example/trainer/webhook", "POST", OpenURLAndQuit);
        }

        /// <summary>
        /// id indexes the Inspector list, and an id outside it throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetCertificateUrl(int id)
        {
            CertificateUrl = _certificateLinks[id].link;
        }

        public void OpenURLAndQuit(string jsonURL)
        {
            // Backslashes are stripped from the link before use, e.g. "a\/b" becomes "a/b". A
            // failed webhook hands on an empty body, and the game quits without a certificate.
            var link = string.IsNullOrEmpty(jsonURL) ? null : JsonUtility.FromJson<Link>(jsonURL).link;
            if (!string.IsNullOrEmpty(link))
                GoToCertificate(link.Replace("\\", ""));
            CoreCL.Instance.Quit();
        }

        /// <summary>
        /// Only starting the coroutine is inside the try. The request's own failure is handled in
        /// SendRequestRoutine.
        /// </summary>
        private void SendRequest(object data, string url, string method, Action<string> response)
        {
            try
            {
                StartCoroutine(SendRequestRoutine(data, url, method, response));
            }
            catch
            {
                Debug.LogError("Bad responce");
                return;
            }
        }

        private IEnumerator SendRequestRoutine(object data, string url, string method, Action<string> response)
        {
            // Unlike RegistrationRequest, this sets no Authorization header.
            UnityWebRequest request = new UnityWebRequest(url, method);
            byte[] json = Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));

            request.uploadHandler = new UploadHandlerRaw(json) { contentType = "application/json" };
            request.downloadHandler = new DownloadHandlerBuffer();

            yield return request.SendWebRequest();
            // The body is decoded as UTF-8 and passed on; a failed request is logged and passes an
            // empty one.
            var body = string.Empty;
            if (request.result == UnityWebRequest.Result.Success)
                body = Encoding.UTF8.GetString(request.downloadHandler.data);
            else
                Debug.LogError(url + ": " + request.error);
            response(body);
        }

        /// <summary>
        /// Reads session_id from the query, cutting values at '&amp;' or '#'. Example:
        /// page?session_id=a%2Db&amp;x=1 gives a-b. With several matches the last one wins, and
        /// with no query SessionID is unchanged.
        /// </summary>
        private void GetSessionIdFromUrl()
        {
            var query = Application.absoluteURL.Split('?');
            if (query.Length < 2) return;
            foreach (var pair in query[1].Split('&', '#'))
                if (pair.StartsWith(SESSION_ID_PARAM + "="))
                    SessionID = Uri.UnescapeDataString(pair.Substring(SESSION_ID_PARAM.Length + 1));
        }

        public void OpenHelpButton()
        {
            Application.OpenURL(helpUrl);
        }

        public void OpenHelpDialogButton()
        {
            Application.OpenURL(helpDialogUrl);
        }

        void GoToCertificate(string url)
        {
            Application.OpenURL(url);
        }
    }

    /// <summary>
    /// Shape of the registration response. JsonUtility fills the fields whose names match the JSON
    /// keys.
    /// </summary>
    [Serializable]
    public class RegistrationRequestForm
    {
        public string url;
        public string session_id;
    }

    /// <summary>
    /// Registration body. JsonUtility writes each public field under its own name as a JSON key.
    /// </summary>
    [Serializable]
    public class RegistrationWebhookForm
    {
        public int id_lesson;
        public int id_trainer;
        public string type;
        public int grade;
        public string pass_type;
        public int[] grades;
        public int not_from_russia;
        public int id_country;
        public int id_region;
        public int id_city;
    }
}
