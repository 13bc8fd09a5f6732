// The start: plays Unity's part for the game: the frame loop, and typed lines standing for taps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    public static class Program
    {
        /// <summary>Where each component a pointer event went to rested before the first one, by its instance id.</summary>
        private static readonly Dictionary<int, Vector3> Rests = new Dictionary<int, Vector3>();

        public static int Main(string[] args)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.Add("quit");
            });
            reader.IsBackground = true;
            reader.Start();

            Game.Start(null, args.Length > 0 ? args[0] : "menu");
            Console.WriteLine("host: game server stand-in at " + Game.ServerAddress + ", data in " + StandIn.DataPath);
            StandIn.PaceToWallClock = true;
            bool quit = false;
            while (!quit && !StandIn.QuitRequested)
            {
                while (lines.TryTake(out string line))
                {
                    if (line.Trim() == "quit")
                    {
                        quit = true;
                        break;
                    }
                    Console.WriteLine("> " + line);
                    Console.WriteLine(Execute(line));
                }
                StandIn.Frame();
            }
            Game.Stop();
            return 0;
        }

        /// <summary>
        /// Carries out one typed line: "back" presses Escape; "Type Member [args]" calls a public method of the live
        /// component of that type (as a tap on the button wired to it would; only one on an active object) or reads a
        /// public field or property (a static one of any type too). "Type#N" takes the Nth live component on an active
        /// object, "Type@NAME" the one whose object is named NAME. Returns what came back, or why it could not be done.
        /// </summary>
        public static string Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return "";
            }
            if (words[0] == "back")
            {
                StandIn.PressKey(KeyCode.Escape);
                return "ok: Escape";
            }
            if (words[0] == "opponent")
            {
                return Opponent(words);
            }
            if (words.Length < 2)
            {
                return "error: say 'Type Method [args]', 'opponent ...', 'back' or 'quit'";
            }
            int mark = words[0].IndexOfAny(new[] { '#', '@' });
            Type type = FindType(mark < 0 ? words[0] : words[0].Substring(0, mark));
            if (type == null)
            {
                return "error: no component type " + words[0];
            }
            string[] args = words.Skip(2).ToArray();
            var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => m.Name == words[1]).ToArray();
            MemberInfo member = methods.Length > 0 ? null : (MemberInfo)type.GetProperty(words[1]) ?? type.GetField(words[1]);
            if (methods.Length == 0 && member == null)
            {
                return "error: " + type.Name + " has no public method, property or field " + words[1];
            }
            bool isStatic = methods.Length > 0 ? methods.All(m => m.IsStatic)
                : member is PropertyInfo property ? property.GetGetMethod().IsStatic : ((FieldInfo)member).IsStatic;
            if (!typeof(Component).IsAssignableFrom(type) && (member == null || !isStatic))
            {
                return "error: no component type " + type.Name + " (only its static fields and properties can be read)";
            }
            Component target = null;
            if (!isStatic)
            {
                target = Pick(type, mark < 0 ? "" : words[0].Substring(mark));
                if (target == null)
                {
                    return "error: no live " + words[0];
                }
                if (member == null && !target.gameObject.activeInHierarchy)
                {
                    return "error: " + Show(target) + " is not shown";
                }
            }
            try
            {
                if (member != null)
                {
                    return "= " + Show(member is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)member).GetValue(target));
                }
                foreach (MethodInfo method in methods)
                {
                    object[] values;
                    if (TryConvert(method.GetParameters(), args, target, out values))
                    {
                        object result = method.Invoke(method.IsStatic ? null : target, values);
                        return method.ReturnType == typeof(void) ? "ok" : "= " + Show(result);
                    }
                }
                return "error: the arguments do not fit " + type.Name + "." + words[1];
            }
            catch (TargetInvocationException e)
            {
                return "error: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message;
            }
        }

        /// <summary>
        /// "opponent NAME WEAPON LEVEL COUNTRY" joins the opponent's device into the local player's room;
        /// with a ROOM after them, the opponent opens that room (a friend's game) for the local player to join.
        /// </summary>
        private static string Opponent(string[] words)
        {
            if (words.Length < 5 || !int.TryParse(words[2], out int weapon) || !int.TryParse(words[3], out int level) || !int.TryParse(words[4], out int country))
            {
                return "error: say 'opponent NAME WEAPON LEVEL COUNTRY [ROOM]'";
            }
            var properties = new ExitGames.Client.Photon.Hashtable { { "weaponID", weapon }, { "level", level }, { "countryID", country } };
            PhotonPlayer opponent = words.Length > 5
                ? PhotonStandIn.OpenRoom(words[5], new RoomOptions { IsVisible = false, MaxPlayers = 2 }, words[1], properties)
                : PhotonStandIn.JoinOpponent(words[1], properties);
            return opponent == null ? "error: no room to join" : "ok: " + opponent.NickName + " in the room";
        }

        /// <summary>The type of the game or the stand-ins so named, a component type first.</summary>
        private static Type FindType(string name)
        {
            return new[] { typeof(Sniper.ApplicationManager).Assembly, typeof(StandIn).Assembly }.SelectMany(assembly => assembly.GetTypes())
                .Where(t => t.Name == name || t.FullName == name).OrderBy(t => !typeof(Component).IsAssignableFrom(t)).FirstOrDefault();
        }

        /// <summary>"#N": the Nth live component on an active object; "@NAME": the live one whose object is so named; "": one on an active object first.</summary>
        private static Component Pick(Type type, string which)
        {
            IEnumerable<Component> live = Wire.FindAll(type);
            if (which.StartsWith("#"))
            {
                int.TryParse(which.Substring(1), out int n);
                return live.Where(c => c.gameObject.activeInHierarchy).ElementAtOrDefault(n - 1);
            }
            return which.StartsWith("@") ? live.FirstOrDefault(c => c.name == which.Substring(1)) : live.FirstOrDefault();
        }

        /// <summary>
        /// Converts the typed words to the method's parameters; a pointer event takes two numbers, the pointer's offset
        /// from the tapped component's rest position; an enum a defined value. False when the words do not fit.
        /// </summary>
        private static bool TryConvert(ParameterInfo[] parameters, string[] args, Component target, out object[] values)
        {
            values = new object[parameters.Length];
            int next = 0;
            for (int i = 0; i < parameters.Length; i++)
            {
                if (next >= args.Length)
                {
                    if (!parameters[i].IsOptional)
                    {
                        return false;
                    }
                    values[i] = parameters[i].DefaultValue;
                    continue;
                }
                Type type = parameters[i].ParameterType;
                string arg = args[next++];
                try
                {
                    if (type == typeof(PointerEventData) && next < args.Length)
                    {
                        Vector3 origin = Vector3.zero;
                        if (target != null && !Rests.TryGetValue(target.GetInstanceID(), out origin))
                        {
                            origin = Rests[target.GetInstanceID()] = target.transform.position;
                        }
                        var offset = new Vector3(float.Parse(arg, CultureInfo.InvariantCulture), float.Parse(args[next++], CultureInfo.InvariantCulture), 0f);
                        values[i] = new PointerEventData(EventSystem.current) { position = origin + offset };
                    }
                    else if (type.IsEnum)
                    {
                        values[i] = Enum.Parse(type, arg, true);
                        if (!Enum.IsDefined(type, values[i]))
                        {
                            return false;
                        }
                    }
                    else if (type == typeof(string) || type == typeof(object))
                    {
                        values[i] = arg;
                    }
                    else if (type == typeof(bool) || type == typeof(int) || type == typeof(float) || type == typeof(long) || type == typeof(double))
                    {
                        values[i] = Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
                {
                    return false;
                }
            }
            return next == args.Length;
        }

        private static string Show(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is Transform transform)
            {
                return transform.name + " (" + value.GetType().Name + ") at " + transform.position + ", angles " + transform.eulerAngles;
            }
            if (value is Material material)
            {
                return material.name + " (Material, render queue " + material.renderQueue + ")";
            }
            if (value is Array array)
            {
                return "[" + string.Join(", ", array.Cast<object>().Select(Show)) + "]";
            }
            if (value is UnityEngine.Object unityObject)
            {
                return unityObject.name + " (" + value.GetType().Name + ")";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
