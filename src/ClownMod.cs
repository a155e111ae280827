/*
 * Runs the mod's main loop from the script tick. It reads settings and writes them back, sets up
 * relationship groups and spawn caps, then drives every spawned type from the tick. The activation
 * key sets a Reset flag; the next tick consumes it by clearing any running session, spawning a
 * car, restyling and arming the player, and starting the session. While running, each tick clears
 * the wanted level and keeps the soundtrack going. Every 100 ms of game time it updates civvies,
 * clowns, hippies, clown cars and hippie vans, removing those whose Update returns false. It then
 * adds at most one of each kind under its cap and refreshes the SWAT van. Death or arrest tears
 * everything down through PlayerDead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GTA;
using GTA.Native;
using GTA.Math;
using System.Windows.Forms;
using NAudio.Wave;

namespace KillerKlowns
{
    public class ClownMod : Script
    {
        /// <summary>
        /// Read by the spawned types when they create blips; set from the Debug/Blips setting.
        /// </summary>
        public static bool ShowBlips = false;

        public static RelationshipGroup ClownGroup;
        public static RelationshipGroup HippyGroup;

        public static VehicleColor[] Colours = { VehicleColor.Blue, VehicleColor.Chrome, VehicleColor.Green, VehicleColor.HotPink, VehicleColor.Orange };

        /// <summary>
        /// Shared random source for colours, distances and MyAround. It is created in the
        /// constructor, before any tick can use it.
        /// </summary>
        public static Random r;

        Keys activateKey = Keys.F6;
        Keys volumeUp = Keys.Right;
        Keys volumeDown = Keys.Left;

        /// <summary>
        /// Sets the clown, hippie and civvie caps directly, and the vehicle caps as one tenth
        /// rounded up.
        /// </summary>
        int clownIntensity = 20;
        bool RandomLocation = false;
        /// <summary>
        /// Set by the activation key and consumed by the next tick. While it is true, a running
        /// session is torn down and restarted.
        /// </summary>
        bool Reset = false;
        bool ModRunning = false;
        /// <summary>
        /// Game time before which the throttled update-and-spawn block is skipped.
        /// </summary>
        int nextUpdate = 0;

        /// <summary>
        /// Player model saved at first start so PlayerDead can restore it.
        /// </summary>
        Model oldModel;

        DirectSoundOut audioPlayer = new DirectSoundOut();
        Mp3FileReader mp3Reader;
        WaveChannel32 waveChannel;
        List<string> audioFiles = new List<string>();



        public ClownMod()
        {
            // Each value falls back to its field default when missing. Writing all of them back
            // below puts every key into the settings file.
            activateKey = Settings.GetValue("Keys", "Activation_Key", activateKey);
            volumeUp = Settings.GetValue("Keys", "Volume_Up", volumeUp);
            volumeDown = Settings.GetValue("Keys", "Volume_Down", volumeDown);
            clownIntensity = Settings.GetValue("Density", "Clowns", clownIntensity);
            RandomLocation = Settings.GetValue("Location", "Random_Start", RandomLocation);
            ShowBlips = Settings.GetValue("Debug", "Blips", ShowBlips);
            useAudio = Settings.GetValue("Audio", "Soundtrack", useAudio);

            Settings.SetValue("Keys", "Activation_Key", activateKey);
            Settings.SetValue("Keys", "Volume_Up", volumeUp);
            Settings.SetValue("Keys", "Volume_Down", volumeDown);
            Settings.SetValue("Density", "Clowns", clownIntensity);
            Settings.SetValue("Location", "Random_Start", RandomLocation);
            Settings.SetValue("Debug", "Blips", ShowBlips);
            Settings.SetValue("Audio", "Soundtrack", useAudio);
            Settings.Save();

            // Clowns and hippies hate each other and both hate the two civilian groups. Clowns
            // regard the player's group as companions only from their own side, because that call
            // passes false for both directions.
            ClownGroup = World.AddRelationshipGroup("CLOWNS");
            HippyGroup = World.AddRelationshipGroup("HIPPIES");
            ClownGroup.SetRelationshipBetweenGroups(HippyGroup, Relationship.Hate, true);
            ClownGroup.SetRelationshipBetweenGroups(Game.Player.Character.RelationshipGroup, Relationship.Companion, false);
            ClownGroup.SetRelationshipBetweenGroups(Game.GenerateHash("CIVMALE"), Relationship.Hate, true);
            ClownGroup.SetRelationshipBetweenGroups(Game.GenerateHash("CIVFEMALE"), Relationship.Hate, true);
            HippyGroup.SetRelationshipBetweenGroups(Game.GenerateHash("CIVMALE"), Relationship.Hate, true);
            HippyGroup.SetRelationshipBetweenGroups(Game.GenerateHash("CIVFEMALE"), Relationship.Hate, true);

            RandomStart.RandomLocations();

            r = new Random();

            Clown.maxClowns = clownIntensity;
            // For example, intensity 20 gives 2 cars and 2 vans, 25 gives 3 of each, and 0 gives
            // none.
            ClownCar.maxClownCars = (int)Math.Ceiling(clownIntensity / 10f);

            Hippie.maxHippies = clownIntensity;
            HippieVan.maxHippieVans = ClownCar.maxClownCars;

            Civvie.maxCivvies = clownIntensity;

            if(useAudio)
            {
                DirectoryInfo d = new DirectoryInfo(@".\scripts\KillerKlownsAudio");
                // A missing folder yields no files, which leaves audioFound false so the tick
                // never plays audio.
                FileInfo[] files = d.Exists ? d.GetFiles("*.mp3") : new FileInfo[0]; //Getting mp3 files
                foreach (FileInfo file in files)
                {
                    audioFiles.Add(file.FullName);
                    audioFound = true;
                }
                // Starts at -1 so the first PlayAudio call advances to track 0.
                audioIndex = -1;
            }

            Tick += ClownMod_Tick;
            KeyUp += OnKeyUp;
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Only flags the restart; the work runs on the next tick, inside the tick's own flow.
            if (e.KeyCode == activateKey)
                Reset = true;

            if(e.KeyCode == volumeUp)
            {
                // Volume moves in 0.1 steps clamped to 0 to 1; from the default 0.7, three presses
                // up reach the top. The value is stored even with no track loaded, and PlayAudio
                // applies it to the next track.
                volume += 0.1f;
                if (volume > 1.0f)
                    volume = 1.0f;
                if (waveChannel != null)
                    waveChannel.Volume = volume;
            }

            if (e.KeyCode == volumeDown)
            {
                volume -= 0.1f;
                if (volume < 0.0f)
                    volume = 0.0f;
                if (waveChannel != null)
                    waveChannel.Volume = volume;
            }
        }

        bool useAudio = true;
        bool audioFound = false;
        int audioIndex = 0;
        float volume = 0.7f;
        private void PlayAudio()
        {
            // Advances round-robin, wrapping to 0 after the last file. The tick calls this
            // whenever playback is not Playing, so each finished track starts the next.
            audioIndex++;
            if (audioIndex == audioFiles.Count)
                audioIndex = 0;
            // The last track's channel and reader are done with, so their files are let go.
            waveChannel?.Dispose();
            mp3Reader?.Dispose();
            mp3Reader = new Mp3FileReader(audioFiles[audioIndex]);
            waveChannel = new WaveChannel32(mp3Reader);
            waveChannel.Volume = volume;
            // With padding off, the channel ends at the end of the file, so playback stops and the
            // tick moves on to the next track.
            waveChannel.PadWithZeroes = false;
            audioPlayer.Init(waveChannel);
            audioPlayer.Play();
        }

        private void ClownMod_Tick(object sender, EventArgs e)
        {
            if (Game.IsLoading)
                return;

            if (Game.IsPaused)
                return;

            // Idle until the activation key is pressed, so a stopped session costs only these
            // checks.
            if(!ModRunning && !Reset)
                return;

            int time = Game.GameTime;
            // Cleared on every tick of a session, throttled or not.
            Game.Player.WantedLevel = 0;

            if (Reset)
            {
                // Restarting mid-session tears down with Reset still true, so PlayerDead keeps the
                // clown model instead of restoring the old one.
                if(ModRunning)
                    PlayerDead();

                float heading = 0;
                Function.Call((Hash)0x891B5B39AC6302AF, 1000);

                // Delays the first update-and-spawn pass by 500 ms of game time.
                nextUpdate = time + 500;

                World.CurrentTimeOfDay = TimeSpan.FromHours(9);
                World.Weather = Weather.ExtraSunny;

                // With no waypoint the position reads as Vector3.Zero, so the player's position is
                // used instead; RandomLocation overrides both.
                Vector3 destination = World.WaypointPosition;
                if (destination == Vector3.Zero)
                    destination = Game.Player.Character.Position;
                if (RandomLocation)
                    destination = RandomStart.Get(ref heading);
                

                Vector3 dest = World.GetNextPositionOnStreet(destination);
                dest.Z += 0.5f;
                Vehicle start = World.CreateVehicle((VehicleHash)3463132580, dest, 0);
                start.PlaceOnNextStreet();
                Function.Call(Hash.SET_VEHICLE_COLOURS, start, Colours[r.Next(5)], Colours[r.Next(5)]);

                // Captured only when not already running, so a restart doesn't replace the
                // player's own model with the clown one.
                if(!ModRunning)
                    oldModel = Game.Player.Character.Model;

                Game.Player.ChangeModel(PedHash.Clown01SMY);

                Function.Call((Hash)0xC8A9481A01E63C28, Game.Player.Character, false);
                Function.Call((Hash)0xC44AA05345C992C6, Game.Player.Character, false);

                Game.Player.Character.Weapons.RemoveAll();
                Game.Player.Character.Weapons.Give(WeaponHash.Firework, 9999, false, true);
                Game.Player.Character.Weapons.Give(WeaponHash.UpNAtomizer, 9999, true, true);

                Game.Player.Character.SetIntoVehicle(start, VehicleSeat.Driver);

                Function.Call((Hash)0xD4E8E24955024033, 1000);
                Function.Call(Hash.STOP_CAM_SHAKING, World.RenderingCamera, true);

                // Stopping playback makes the next running tick start the following track through
                // PlayAudio.
                audioPlayer.Stop();
                Reset = false;
                ModRunning = true;
            }
            else
            {
                bool dead = Function.Call<bool>(Hash.IS_PLAYER_DEAD, Game.Player);
                bool busted = Function.Call<bool>(Hash.IS_PLAYER_BEING_ARRESTED, Game.Player, false);

                if (dead || busted)
                {
                    // Reset is false here, so PlayerDead restores the saved model. Setting
                    // ModRunning false then idles the tick until the key is pressed again.
                    PlayerDead();
                    Reset = false;
                    ModRunning = false;
                }
                else
                {
                    // Found audio so play it
                    if (audioFound)
                    {
                        // Turn off in-game radio when audio is playing
                        if (Game.Player.Character.IsInVehicle())
                            Game.Player.Character.CurrentVehicle.IsRadioEnabled = false;
                        // If music wasnt already playing, start playing music
                        if(audioPlayer.PlaybackState != PlaybackState.Playing)
                            PlayAudio();
                    }

                    // Throttles the block below to one pass per 100 ms of game time, while the
                    // audio check above still runs on every tick.
                    if (time < nextUpdate)
                        return;
                    nextUpdate = time + 100;

                    Vector3 v = Game.Player.Character.Position;

                    // Civvies take up Hippie slots
                    Hippie.maxHippies = Clown.maxClowns - Civvie.All.Count;

                    // Update Civvies
                    int i = 0;
                    // The hippie cap was just set to the clown cap minus the civvie count, for
                    // example 20 minus 5 gives 15. The index advances only when an entry is kept,
                    // because RemoveAt shifts the next entry into slot i. The lists below use the
                    // same pattern.
                    while (i < Civvie.All.Count)
                    {
                        if (!Civvie.All[i].Update(v))
                            Civvie.All.RemoveAt(i);
                        else
                            i++;
                    }


                    // Update Clowns
                    i = 0;
                    while (i < Clown.All.Count)
                    {
                        if (!Clown.All[i].Update(v))
                            Clown.All.RemoveAt(i);
                        else
                            i++;
                    }

                    // Update Hippies
                    i = 0;
                    while (i < Hippie.All.Count)
                    {
                        if (!Hippie.All[i].Update(v))
                            Hippie.All.RemoveAt(i);
                        else
                            i++;
                    }

                    // Update Clown Cars
                    i = 0;
                    while (i < ClownCar.All.Count)
                    {
                        if (!ClownCar.All[i].Update(v))
                            ClownCar.All.RemoveAt(i);
                        else
                            i++;
                    }

                    // Update Hippie Vans
                    i = 0;
                    while (i < HippieVan.All.Count)
                    {
                        if (!HippieVan.All[i].Update(v))
                            HippieVan.All.RemoveAt(i);
                        else
                            i++;
                    }

                    // Spawn Clown Car
                    Vector3 cc = MyAround(v, 100, 200);
                    // Spawn points are drawn even when the cap is met. At most one new car, van,
                    // clown and hippie is added per pass.
                    if (ClownCar.All.Count < ClownCar.maxClownCars)
                    {
                        ClownCar.All.Add(new ClownCar(cc, ClownGroup));
                    }

                    // Spawn Hippie Van
                    Vector3 hv = MyAround(v, 100, 200);
                    if (HippieVan.All.Count < HippieVan.maxHippieVans)
                    {
                        HippieVan.All.Add(new HippieVan(hv, HippyGroup));
                    }

                    // Spawn Clown
                    Vector3 c = World.GetNextPositionOnSidewalk(MyAround(v, 75f, 100));
                    if (Clown.All.Count < Clown.maxClowns)
                    {
                        Clown.All.Add(new Clown(c, ClownGroup));
                    }

                    // Spawn Hippie
                    Vector3 h = World.GetNextPositionOnSidewalk(MyAround(v, 75f, 100));
                    if (Hippie.All.Count < Hippie.maxHippies)
                    {
                        Hippie.All.Add(new Hippie(h, HippyGroup));
                    }

                    CallTheCops(v);
                }
            }
        }

        private void PlayerDead()
        {
            // Each type's Kill deletes its entities before its list is cleared, so nothing is left
            // to the game's own cleanup.
            foreach (ClownCar c in ClownCar.All)
                c.Kill();
            ClownCar.All.Clear();

            foreach (HippieVan h in HippieVan.All)
                h.Kill();
            HippieVan.All.Clear();

            foreach (Clown c in Clown.All)
                c.Kill();
            Clown.All.Clear();

            foreach (Hippie h in Hippie.All)
                h.Kill();
            Hippie.All.Clear();

            foreach (Civvie c in Civvie.All)
                c.Kill();
            Civvie.All.Clear();

            foreach (Ped p in Cops)
                if (Usable(p))
                    p.Delete();
            Cops.Clear();
            if (CopVan != null)
                CopVan.Delete();
            CopVan = null;
            if (CopBlip != null)
                CopBlip.Delete();
            CopBlip = null;
            if (SWAT != null)
                SWAT.Delete();
            SWAT = null;

            if (!Reset)
                Game.Player.ChangeModel(oldModel);

            audioPlayer.Stop();
            // Set back to -1 so the next session starts again from the first track.
            audioIndex = -1;
        }

        /// <summary>
        /// Wraps at most one ambient civilian within 75 units per call. It skips peds outside the
        /// CIVMALE and CIVFEMALE groups, dead or gone peds, and peds already wrapped. Nothing is
        /// added once the civvie cap is reached, and with a cap of 0 nothing is ever recruited.
        /// </summary>
        public static void RecruitPed(Vector3 position)
        {
            Ped[] peds = World.GetNearbyPeds(position, 75, Array.Empty<Model>());

            if (peds.Length > 0)
            {
                foreach (Ped ped in peds)
                {
                    if (!Usable(ped))
                        continue;
                    if (ped.IsDead)
                        continue;

                    if (ped.RelationshipGroup == Game.GenerateHash("CIVMALE") || ped.RelationshipGroup == Game.GenerateHash("CIVFEMALE"))
                    {
                        if (Civvie.All.Count >= Civvie.maxCivvies)
                            continue;

                        bool candidate = true;
                        foreach (Civvie c in Civvie.All)
                            if (c.Ped == ped)
                            {
                                candidate = false;
                                break;
                            }
                        if (candidate)
                        {
                            Civvie.All.Add(new Civvie(ped));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SWAT van state shared by CallTheCops and PlayerDead.
        /// </summary>
        List<Ped> Cops = new List<Ped>();
        Vehicle CopVan = null;
        Blip CopBlip = null;
        PedGroup SWAT = null;

        public void CallTheCops(Vector3 player)
        {
            // The current van is kept while it exists, has at least one living cop and is under
            // 300 units from the player. The distance measured is the van's, so the first living
            // cop decides the outcome.
            if (Usable(CopVan))
            {
                foreach (Ped ped in Cops)
                {
                    if(Usable(ped))
                        if(ped.IsAlive)
                        {
                            float distance = Vector3.Distance2D(player, CopVan.Position);
                            if (distance < 300)
                                return;
                        }
                }
            }
        
            // Otherwise the old crew and van are released to the game rather than deleted, and a
            // new van is spawned 75 to 150 units away.
            foreach (Ped ped in Cops)
                if (Usable(ped))
                    ped.MarkAsNoLongerNeeded();
            Cops.Clear();
            if (Usable(CopVan))
                CopVan.MarkAsNoLongerNeeded();
            CopVan = null;

            if (CopBlip != null) CopBlip.Delete();
            if (SWAT != null) SWAT.Delete();
            SWAT = null;

            Vector3 dest = MyAround(player, 75, 150);

            // A failed spawn is tried again on the next update, not in a loop that holds the tick.
            CopVan = World.CreateVehicle(VehicleHash.Riot, dest);
            if (!Usable(CopVan))
                return;
            CopVan.PlaceOnNextStreet();
            CopVan.IsSirenActive = true;

            SWAT = new PedGroup();

            if (ShowBlips)
            {
                CopBlip = CopVan.AddBlip();
                CopBlip.Sprite = (BlipSprite)326;
                CopBlip.Name = "SWAT";
                CopBlip.Scale = 0.5f;
                CopBlip.Color = BlipColor.Blue;
            }

            // Seat 0 takes the driver, who also leads the group; later peds take any free seat.
            // The loop stops at the first failed spawn.
            for (int i = 0; i < CopVan.PassengerCapacity; i++)
            {
                Ped ped = CopVan.CreatePedOnSeat(i == 0 ? VehicleSeat.Driver : VehicleSeat.Any, PedHash.Swat01SMY);
                if (!Usable(ped))
                    break;
                Function.Call((Hash)0xC8A9481A01E63C28, ped, false);
                Function.Call((Hash)0xC44AA05345C992C6, ped, false);
                Function.Call(Hash.SET_PED_AS_COP, ped, true);
                ped.Weapons.Give(WeaponHash.SpecialCarbine, 9999, true, true);
                Cops.Add(ped);
                SWAT.Add(ped, i == 0);
            }

            // The driver heads to where the player stood at spawn time. That target is not updated
            // until a new van replaces this one.
            CopVan.GetPedOnSeat(VehicleSeat.Driver)?.Task.DriveTo(CopVan, player, 20, 50, GTA.DrivingStyle.Normal);
        }

        /// <summary>
        /// Null and no-longer-existing entities both count as unusable; the mod and its spawned
        /// types use this check before touching an entity.
        /// </summary>
        public static bool Usable(Entity entity)
        {
            if (entity == null)
                return false;

            return entity.Exists();
        }

        public static Vector3 MyAround(Vector3 position, float minRadius, float maxRadius)
        {
            // Offsets the position along a random horizontal direction by a distance drawn
            // uniformly from min up to max. For example, min 100, max 200 and NextDouble 0.25 give
            // an offset of 125 units.
            return position + Vector3.RandomXY() * (minRadius + (float)r.NextDouble() * (maxRadius - minRadius));
        }
    }
}
