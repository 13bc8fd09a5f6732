// The start: plays Unity's part for the game: the frame loop, and typed lines standing for taps.
using System;
using System.Collections.Concurrent;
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

            Game.Start();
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
        /// component of that type (as a tap on the button wired to it would) or reads a public field or property.
        /// Returns what came back, or why it could not be done.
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
            Type type = FindType(words[0]);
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
            object target = null;
            if (!isStatic)
            {
                target = Wire.FindAny(type);
                if (target == null)
                {
                    return "error: no live " + type.Name;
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
                    if (TryConvert(method.GetParameters(), args, target as Component, out values))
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

        private static Type FindType(string name)
        {
            foreach (Assembly assembly in new[] { typeof(Sniper.ApplicationManager).Assembly, typeof(StandIn).Assembly })
            {
                Type type = assembly.GetTypes().FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// Converts the typed words to the method's parameters; a pointer event takes two numbers, the pointer's offset
        /// from the tapped component's position. False when the words do not fit.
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
                        Vector3 origin = target != null ? target.transform.position : Vector3.zero;
                        var offset = new Vector3(float.Parse(arg, CultureInfo.InvariantCulture), float.Parse(args[next++], CultureInfo.InvariantCulture), 0f);
                        values[i] = new PointerEventData(EventSystem.current) { position = origin + offset };
                    }
                    else if (type.IsEnum)
                    {
                        values[i] = Enum.Parse(type, arg, true);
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
            if (value is UnityEngine.Object unityObject)
            {
                return unityObject.name + " (" + value.GetType().Name + ")";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
