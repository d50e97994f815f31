// Stand-in for the portal server: the MessagingV1/V3 routes (folders, counts, read marks, threads and transactions, replies, EXR processes and forms) on data/messaging.json and data/exr.json.
using Newtonsoft.Json.Linq;

namespace ElviniaServer.Areas
{
    public static class MessagingArea
    {
        public static void Map(RouteGroupBuilder publicApi, RouteGroupBuilder privateApi, StandIn standIn)
        {
            // Every route works on the session's threads under the data lock.
            void Route(string verb, string path, Func<HttpContext, Session, JObject?, IResult> handler) => privateApi.MapMethods(path, new[] { verb }, async (HttpContext http) =>
            {
                var body = verb == "POST" ? await Api.ReadBody(http.Request) : null;
                lock (standIn.Sync)
                {
                    return Api.CheckSite(http.Request, standIn) ?? handler(http, Session.Of(http), body);
                }
            });
            JObject? Thread(HttpContext http, Session session) => int.TryParse((string?)http.GetRouteValue("trackingId"), out var id)
                ? Threads(standIn, session).FirstOrDefault(t => (int?)t["TrackingID"] == id) : null;
            IResult NoThread() => Api.Error(StatusCodes.Status404NotFound, "ThreadNotFound", "No such message thread.");
            string Query(HttpContext http, string name) => http.Request.Query[name].ToString();

            // Unread inbox threads; excludeViewed also leaves out those whose notification was seen.
            Route("GET", "/MessagingV1/JSON/Inbox/Count", (http, session, body) =>
            {
                var unread = Folder(standIn, session, "Inbox").Where(t => (bool?)t["IsRead"] != true);
                if (string.Equals(Query(http, "excludeViewed"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    unread = unread.Where(t => (bool?)t["Viewed"] != true);
                }
                return Api.Json(new JValue(unread.Count()));
            });

            Route("GET", "/MessagingV3/JSON/Folders/Counts", (http, session, body) =>
            {
                var unread = Folder(standIn, session, "Inbox").Where(t => (bool?)t["IsRead"] != true).ToList();
                return Api.Json(new JObject
                {
                    ["Inbox"] = unread.Count,
                    ["InboxUnviewed"] = string.Equals(Query(http, "excludeInboxViewed"), "true", StringComparison.OrdinalIgnoreCase) ? unread.Count(t => (bool?)t["Viewed"] != true) : null,
                    ["Draft"] = Folder(standIn, session, "Draft").Count(),
                });
            });

            // Folder lists (V1 and V3 alike): startindex is 1-based; sortfield is a summary field
            // (DateSent, Status, TextStatus, IsRead, NotificationViewed, DateRead, Subject), sortdir asc|desc.
            foreach (var version in new[] { "V1", "V3" })
            {
                foreach (var folder in new[] { "Inbox", "Sent" })
                {
                    Route("GET", $"/Messaging{version}/JSON/{folder}", (http, session, body) =>
                    {
                        var rows = Folder(standIn, session, folder).Select(Summary).ToList();
                        var field = Query(http, "sortfield") is { Length: > 0 } f ? f : "DateSent";
                        rows = rows.OrderBy(r => r.GetValue(field, StringComparison.OrdinalIgnoreCase)?.ToString() ?? "").ToList();
                        if (!Query(http, "sortdir").StartsWith("asc", StringComparison.OrdinalIgnoreCase))
                        {
                            rows.Reverse();
                        }
                        var start = Math.Max(1, int.TryParse(Query(http, "startindex"), out var s) ? s : 1);
                        var count = int.TryParse(Query(http, "count"), out var c) && c > 0 ? c : 25;
                        return Api.Json(new JObject { ["Records"] = new JArray(rows.Skip(start - 1).Take(count)), ["TotalRecordCount"] = rows.Count, ["DeniedRecordCount"] = 0 });
                    });
                }
            }

            Route("GET", "/MessagingV3/JSON/Thread/{trackingId}/GetSecureMessagingThread", (http, session, body) => Thread(http, session) is not JObject thread ? NoThread() : Api.Json(new JObject
            {
                ["TrackingID"] = thread["TrackingID"],
                ["Subject"] = thread["Subject"],
                ["Status"] = thread["Status"],
                ["ThreadItems"] = new JArray(Items(thread).Select(item => new JObject
                {
                    ["ThreadItemType"] = item["Data"] != null || (string?)item["AuthorType"] == "Team" ? "Transaction" : "SecureMessage",
                    ["TransactionID"] = item["TransactionID"],
                    ["AuthorContact"] = new JObject { ["ContactName"] = item["Author"], ["ContactType"] = item["AuthorType"] },
                    ["AddDateTime"] = item["Date"],
                    ["MessageText"] = item["Text"],
                })),
            }));

            Route("GET", "/MessagingV1/JSON/Thread/{trackingId}/TransactionSummaries", (http, session, body) =>
            {
                if (Thread(http, session) is not JObject thread)
                {
                    return NoThread();
                }
                var rows = Items(thread).Select(i => new JObject { ["TrackingID"] = thread["TrackingID"], ["TransactionID"] = i["TransactionID"], ["Sender"] = i["Author"], ["DateSent"] = i["Date"] }).ToList();
                return Api.Json(new JObject { ["Records"] = new JArray(rows), ["TotalRecordCount"] = rows.Count, ["DeniedRecordCount"] = 0 });
            });

            Route("GET", "/MessagingV1/json/thread/{trackingId}/transaction/{transactionId}", (http, session, body) =>
                Thread(http, session) is JObject thread && Item(thread, http) is JObject item ? Api.Json(Transaction(thread, item)) : NoThread());

            Route("POST", "/MessagingV1/JSON/Thread/{trackingId}/Transaction/{transactionId}/read", (http, session, body) =>
            {
                var thread = Thread(http, session);
                return Api.Json(new JValue(thread != null && Item(thread, http) != null && MarkRead(thread, true)));
            });

            Route("POST", "/MessagingV1/JSON/Thread/{trackingId}/Transaction/{transactionId}/notification/{notificationId}/viewed/{viewed}", (http, session, body) =>
            {
                var thread = Thread(http, session);
                var item = thread != null ? Item(thread, http) : null;
                if (item == null || !string.Equals((string?)item["NotificationID"], (string?)http.GetRouteValue("notificationId"), StringComparison.OrdinalIgnoreCase))
                {
                    return Api.Json(new JValue(false));
                }
                thread!["Viewed"] = bool.TryParse((string?)http.GetRouteValue("viewed"), out var viewed) && viewed;
                return Api.Json(new JValue(true));
            });

            Route("POST", "/MessagingV3/json/Inbox/Message/{messageId}/Read/true", (http, session, body) =>
            {
                var thread = Threads(standIn, session).FirstOrDefault(t => string.Equals((string?)t["MessageID"], (string?)http.GetRouteValue("messageId"), StringComparison.OrdinalIgnoreCase));
                return thread != null && MarkRead(thread, true) ? Results.Ok() : NoThread();
            });

            foreach (var (path, list) in new[] { ("/MessagingV3/json/Inbox/Read", "MessageIds"), ("/MessagingV1/JSON/SetMessagesReadUnread", "MessageIdList") })
            {
                Route("POST", path, (http, session, body) =>
                {
                    var ids = (body?.GetValue(list, StringComparison.OrdinalIgnoreCase) as JArray ?? new JArray()).Select(i => ((string?)i)?.ToLowerInvariant()).ToList();
                    var isRead = (bool?)body?.GetValue("IsRead", StringComparison.OrdinalIgnoreCase) ?? true;
                    Threads(standIn, session).Where(t => ids.Contains(((string?)t["MessageID"])?.ToLowerInvariant())).ToList().ForEach(t => MarkRead(t, isRead));
                    return Results.Ok();
                });
            }

            // A plain message from the user on an open thread (the text is the body, plain or as a JSON string).
            Route("POST", "/MessagingV3/JSON/Thread/{trackingId}/CreateMessage", (http, session, body) =>
            {
                var text = http.Items["body"] as string ?? "";
                text = text.StartsWith('"') ? (string?)JToken.Parse(text) : text;
                if (Thread(http, session) is not JObject thread || (string?)thread["Status"] != "Open" || string.IsNullOrWhiteSpace(text))
                {
                    return Api.Json(new JValue(false));
                }
                AddItem(standIn, session, thread, text, null);
                return Api.Json(new JValue(true));
            });

            // An open thread's next step is a reply on its process's reply form; a closed one has none.
            Route("GET", "/MessagingV1/JSON/Thread/{trackingId}/Next", (http, session, body) =>
            {
                if (Thread(http, session) is not JObject thread)
                {
                    return NoThread();
                }
                var process = Process(standIn, (string?)thread["ProcessID"]);
                var open = (string?)thread["Status"] == "Open";
                return Api.Json(new JObject { ["TrackingID"] = thread["TrackingID"], ["ObjectID"] = open ? process?["ReplyFormID"] : Guid.Empty.ToString(), ["RedirectUrl"] = null });
            });

            Route("GET", "/MessagingV1/JSON/form/{objectId}", (http, session, body) => Form(standIn, (string?)http.GetRouteValue("objectId")) is JObject form
                ? Api.Json(form) : Api.Error(StatusCodes.Status404NotFound, "FormNotFound", "No such form."));

            Route("POST", "/MessagingV1/JSON/Thread/{trackingId}/Reply/{transactionId}", (http, session, body) =>
            {
                if (Thread(http, session) is not JObject thread || (string?)thread["Status"] != "Open")
                {
                    return Api.Error(StatusCodes.Status400BadRequest, "ThreadClosed", "This conversation is closed; start a new message instead.");
                }
                var form = Form(standIn, Query(http, "objectId") is { Length: > 0 } o ? o : Api.Text(body, "ObjectId"));
                if (form == null)
                {
                    return Api.Error(StatusCodes.Status404NotFound, "FormNotFound", "No such form.");
                }
                if (Validate(form, body) is IResult refused)
                {
                    return refused;
                }
                var item = AddItem(standIn, session, thread, Values(body).GetValueOrDefault("Question") ?? "", Data(form, body));
                thread["Replied"] = true;
                return Api.Json(Transaction(thread, item));
            });

            Route("GET", "/MessagingV1/JSON/GetAllExrProcesses", (http, session, body) => Api.Json(new JArray(((JArray)standIn.Data["exr"]["Processes"]!).Where(p => (bool?)p["Active"] == true))));

            Route("GET", "/MessagingV1/JSON/process/{processId}/start", (http, session, body) => Process(standIn, (string?)http.GetRouteValue("processId")) is JObject process
                ? Api.Json(new JObject { ["TrackingID"] = 0, ["ObjectID"] = process["FormID"], ["RedirectUrl"] = null })
                : Api.Error(StatusCodes.Status404NotFound, "ProcessNotFound", "No such process."));

            Route("GET", "/MessagingV3/JSON/GetExrForm", (http, session, body) => Process(standIn, Query(http, "processID")) is JObject process
                ? Api.Json(Form(standIn, (string?)process["FormID"])!) : Api.Error(StatusCodes.Status404NotFound, "ProcessNotFound", "No such process."));

            // A new thread from a process's form; it is in the user's Sent folder for the rest of the run.
            Route("POST", "/MessagingV1/JSON/thread/start/{processId}", (http, session, body) =>
            {
                var process = Process(standIn, (string?)http.GetRouteValue("processId"));
                var form = Form(standIn, (string?)process?["FormID"]);
                if (process == null || form == null)
                {
                    return Api.Error(StatusCodes.Status404NotFound, "ProcessNotFound", "No such process.");
                }
                if (Validate(form, body) is IResult refused)
                {
                    return refused;
                }
                var threads = (JArray)standIn.Data["messaging"];
                var trackingId = threads.Max(t => (int?)t["TrackingID"] ?? 0) + 1;
                var values = Values(body);
                var thread = new JObject
                {
                    ["TrackingID"] = trackingId, ["MessageID"] = Guid.NewGuid().ToString("D"), ["ProcessID"] = process["ProcessID"], ["Owner"] = session.UserName,
                    ["Folder"] = "Sent", ["Subject"] = values.GetValueOrDefault("Subject") ?? process["Name"], ["Status"] = "Open",
                    ["DateRead"] = DateTime.Now.ToString("s"), ["IsRead"] = true, ["Viewed"] = true, ["Items"] = new JArray(),
                };
                threads.Add(thread);
                var item = AddItem(standIn, session, thread, values.GetValueOrDefault("Question") ?? "", Data(form, body));
                var transaction = Transaction(thread, item);
                transaction["ShouldDisplayStatusMessage"] = true;
                transaction["StatusMessage"] = $"Thank you. Your request number is {trackingId}; {process["Owner"]} answers within {process["ResponseTime"]} hours.";
                ((JArray)transaction["Data"]!).Add(new JObject { ["Name"] = "AUTORESPONDERTEXT", ["Label"] = "", ["Value"] = transaction["StatusMessage"], ["Visible"] = true });
                Console.WriteLine($"[elvinia] {session.UserName} started thread {trackingId} on {process["Name"]}");
                return Api.Json(transaction);
            });
        }

        /// <summary>
        /// The session user's threads in one folder (Inbox, Sent or Draft); Sent also lists threads the user replied to.
        /// </summary>
        public static IEnumerable<JObject> Folder(StandIn standIn, Session session, string folder)
        {
            return Threads(standIn, session).Where(t => string.Equals((string?)t["Folder"], folder, StringComparison.OrdinalIgnoreCase)
                || folder == "Sent" && (bool?)t["Replied"] == true);
        }

        private static IEnumerable<JObject> Threads(StandIn standIn, Session session)
        {
            return ((JArray)standIn.Data["messaging"]).OfType<JObject>().Where(t => string.Equals((string?)t["Owner"], session.UserName, StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<JObject> Items(JObject thread) => (thread["Items"] as JArray ?? new JArray()).OfType<JObject>();

        private static JObject? Item(JObject thread, HttpContext http) => Items(thread).FirstOrDefault(i =>
            string.Equals((string?)i["TransactionID"], (string?)http.GetRouteValue("transactionId"), StringComparison.OrdinalIgnoreCase));

        private static JObject Summary(JObject thread)
        {
            var last = Items(thread).LastOrDefault();
            return new JObject
            {
                ["TrackingID"] = thread["TrackingID"], ["MessageID"] = thread["MessageID"], ["TransactionID"] = last?["TransactionID"], ["NotificationID"] = last?["NotificationID"],
                ["Subject"] = thread["Subject"], ["Status"] = thread["Status"], ["ThreadStatus"] = thread["Status"], ["TextStatus"] = (string?)thread["Status"] == "Open" ? "Open" : "Closed",
                ["DateSent"] = thread["DateSent"], ["DateRead"] = thread["DateRead"], ["IsRead"] = thread["IsRead"], ["IsUnRead"] = (bool?)thread["IsRead"] != true,
                ["NotificationViewed"] = thread["Viewed"], ["From"] = last?["Author"],
            };
        }

        private static JObject Transaction(JObject thread, JObject item)
        {
            var data = item["Data"] as JArray ?? new JArray(new JObject { ["Name"] = "Message", ["Label"] = "Message", ["Value"] = item["Text"], ["Visible"] = true });
            return new JObject
            {
                ["TrackingID"] = thread["TrackingID"], ["TransactionID"] = item["TransactionID"], ["Status"] = item["Status"] ?? "Approved",
                ["ShouldDisplayStatusMessage"] = false, ["StatusMessage"] = null, ["Data"] = data.DeepClone(),
            };
        }

        private static bool MarkRead(JObject thread, bool isRead)
        {
            thread["IsRead"] = isRead;
            thread["DateRead"] = isRead ? DateTime.Now.ToString("s") : null;
            return true;
        }

        private static JObject AddItem(StandIn standIn, Session session, JObject thread, string text, JArray? data)
        {
            var user = standIn.FindUser(session.UserId);
            var item = new JObject
            {
                ["TransactionID"] = Guid.NewGuid().ToString("D"), ["NotificationID"] = Guid.NewGuid().ToString("D"),
                ["Author"] = $"{user?["FirstName"]} {user?["LastName"]}", ["AuthorType"] = "User", ["Date"] = DateTime.Now.ToString("s"), ["Text"] = text, ["Data"] = data,
            };
            ((JArray)(thread["Items"] ??= new JArray())).Add(item);
            thread["DateSent"] = item["Date"];
            return item;
        }

        private static JObject? Process(StandIn standIn, string? processId) => ((JArray)standIn.Data["exr"]["Processes"]!).OfType<JObject>()
            .FirstOrDefault(p => string.Equals((string?)p["ProcessID"], processId, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A form by ObjectID, with Question (the text area) and QuestionType (the drop-down) picked out of its items.
        /// </summary>
        private static JObject? Form(StandIn standIn, string? objectId)
        {
            var form = ((JArray)standIn.Data["exr"]["Forms"]!).OfType<JObject>().FirstOrDefault(f => string.Equals((string?)f["ObjectID"], objectId, StringComparison.OrdinalIgnoreCase));
            if (form == null)
            {
                return null;
            }
            var copy = (JObject)form.DeepClone();
            copy["Question"] = copy["Items"]!.FirstOrDefault(i => (string?)i["FieldTag"] == "Question")?.DeepClone();
            copy["QuestionType"] = copy["Items"]!.FirstOrDefault(i => (string?)i["FieldTag"] == "QuestionType")?.DeepClone()
                ?? new JObject { ["Type"] = "FormItemHidden", ["FieldTag"] = "QuestionType", ["Value"] = "Reply" };
            return copy;
        }

        private static Dictionary<string, string?> Values(JObject? body)
        {
            return (body?.GetValue("Data", StringComparison.OrdinalIgnoreCase) as JObject ?? new JObject()).Properties()
                .ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.Null ? null : p.Value.ToString(), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Required fields need a value; a drop-down or radio value must be one of its options.
        /// </summary>
        private static IResult? Validate(JObject form, JObject? body)
        {
            var values = Values(body);
            foreach (var group in form["Items"]!.GroupBy(i => (string?)i["FieldTag"]))
            {
                var value = values.GetValueOrDefault(group.Key ?? "");
                var first = group.First();
                if ((bool?)first["Required"] == true && string.IsNullOrWhiteSpace(value))
                {
                    return Api.Error(StatusCodes.Status400BadRequest, "FormInvalid", $"{first["Label"]} is required.");
                }
                var choices = (string?)first["Type"] == "FormItemDropDown" ? first["Items"]!.Select(o => (string?)o["Value"])
                    : (string?)first["Type"] == "FormItemRadioButton" ? group.Select(i => (string?)i["Value"]) : null;
                if (choices != null && !string.IsNullOrEmpty(value) && !choices.Contains(value))
                {
                    return Api.Error(StatusCodes.Status400BadRequest, "FormInvalid", $"'{value}' is not a choice for {first["Label"]}.");
                }
            }
            return null;
        }

        /// <summary>
        /// The sent values as transaction data, labelled by the form (hidden fields are not shown).
        /// </summary>
        private static JArray Data(JObject form, JObject? body)
        {
            return new JArray(Values(body).Select(v =>
            {
                var items = form["Items"]!.Where(i => string.Equals((string?)i["FieldTag"], v.Key, StringComparison.OrdinalIgnoreCase)).ToList();
                var item = items.FirstOrDefault(i => (string?)i["Type"] == "FormItemRadioButton" && (string?)i["Value"] == v.Value) ?? items.FirstOrDefault();
                var option = item?["Items"]?.FirstOrDefault(o => (string?)o["Value"] == v.Value);
                return new JObject { ["Name"] = v.Key, ["Label"] = item?["Label"] ?? v.Key, ["Value"] = option?["Text"] ?? v.Value, ["Visible"] = (string?)item?["Type"] != "FormItemHidden" };
            }));
        }
    }
}
