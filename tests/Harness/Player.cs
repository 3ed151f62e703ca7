using System;
using System.IO;
using System.Linq;
using GalvoVo;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Plays a project from the player's start (PlayerStart.Create, as the start example runs it) against the server stand-in.
    static class Player
    {
        public static PlatformManager Play(ServerFixture server, ProjectBuilder project)
        {
            return Play(server, project.Publish(server));
        }

        // Plays a project published on the server (by the Creator or a ProjectBuilder).
        public static PlatformManager Play(ServerFixture server, string id)
        {
            Engine.Reset();
            StaticState.Reset();
            // The player gets its own temp data folder, and logging is turned off.
            PlatformManager platformManager = PlayerStart.Create(id, server.Url, Directory.CreateTempSubdirectory("player-").FullName, LogLevel.Nothing);
            Assert.True(Engine.RunUntil(() => PlatformManager.activityStatus == EngineActivityStatus.Running, 30f), "the project did not start playing");
            return platformManager;
        }

        // The scene object built from a widget.
        public static T Object<T>(WidgetData widget) where T : BasicObject
        {
            // A widget's id can also be on a prototype object, so prototypes are skipped.
            return UnityEngine.Object.FindObjectsOfType<T>().First(o => o.objectId == widget.guid && !o.isPrototype);
        }
    }
}
