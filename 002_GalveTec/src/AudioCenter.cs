/*
 * Wraps XACT audio for aircraft engine sounds, music and sound effects, with one class for each.
 * Each class loads its own wave bank, sound bank and category from a shared AudioEngine in
 * Initialize, and that call must come before any play call or volume setter because those use the
 * cues and categories it fetches. A cue that has stopped, or is stopping, is swapped for a fresh
 * one from the sound bank before it plays again, since an XNA cue can be played only once. Volume
 * setters clamp to 0..2 and push the result to their category. Engine cues are driven by a thrust
 * value that becomes an RPM cue variable, and music switches between a medley cue and a background
 * cue whose BGMTrans variable picks the track.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

    namespace GalveTec
    {
        class VDAudioAircraft
        {
            /// <summary>
            /// Thrust from 0 to 100 maps linearly onto this RPM range, so 0 gives 1000 and 100
            /// gives 2700.
            /// </summary>
            private const int RPMMin = 1000;
            private const int RPMMax = 2700;

            private WaveBank ACWaveBank;      //サウンドプログラミングをするために使用する
            private SoundBank ACSoundBank;

            //3D
            private AudioEmitter ACEmitter = null;      //音の発生源(エミッタ)のデータを格納するインスタンスへの参照
            private AudioListener ACListener = null;   //受信者(リスナー)(プレイヤーが居るもの)のデータを格納するインスタンスへの参照

            /// <summary>
            /// Holds the start-then-run engine cue; the reference is replaced whenever the cue has
            /// stopped, so it always points at the newest instance.
            /// </summary>
            private Cue CueRunningEngine;

            private Cue CueRunningEngine2;  //アイドリング済み

            private Cue CueStallWarning;    //失速レンジ到達したとき

            private AudioCategory CategoryEngine; //パラメータ(カテゴリー)のソフトウェアにおいて別々に操作する音声の分類用

            /// <summary>
            /// Clamped engine volume used while the view is inside the cockpit; SetSoundParams
            /// reapplies it on every engine call.
            /// </summary>
            private float _VolumeInside = 1.0f; //コクピット内環境音
            public float VolumeInside
            {
                get
                {
                    return _VolumeInside;
                }
                set
                {
                    // Clamp example: 2.5 becomes 2.0, -0.3 becomes 0.0, and 0.7 is kept.
                    if (value > 1.0f * 2)
                    {
                        _VolumeInside = 1.0f * 2;    //これで2倍を超えることはない
                    }
                    else if (value < 0.0f)  //if_else if 0より下に行く場合。最低音量の明記
                    {
                        _VolumeInside = 0.0f;    //マイナスであれば音量は0
                    }
                    else
                    {
                        _VolumeInside = value;   //出る音量の入力フィルタ処理済み
                    }

                    // The category volume changes at once, but the next SoundEngine or
                    // SoundRunningEngine call sets it again to the inside or outside value,
                    // depending on where the view is.
                    CategoryEngine.SetVolume(_VolumeInside);
                }
            }

            private float _VolumeOutside = 1.0f;    //機外環境音
            public float VolumeOutside
            {
                get
                {
                    return _VolumeOutside;
                }
                set
                {
                    if (value > 1.0f * 2)
                    {
                        _VolumeOutside = 1.0f * 2;    //これで2倍を超えることはない
                    }
                    else if (value < 0.0f)  //if_else if 0より下に行く場合。最低音量の明記
                    {
                        _VolumeOutside = 0.0f;    //マイナスであれば音量は0
                    }
                    else
                    {
                        _VolumeOutside = value;   //出る音量の入力フィルタ処理済み
                    }

                    // Both volume setters write to the same Engine category, so whichever value
                    // was set last is heard until SetSoundParams chooses one for the current
                    // position.
                    CategoryEngine.SetVolume(_VolumeOutside);
                }
            }

            /// <summary>
            /// Loads the aircraft banks and fetches the three cues and the Engine category; every
            /// other member of this class depends on these references.
            /// </summary>
            public void Initialize(AudioEngine VDAudioEngine)
            {
                ACWaveBank = new WaveBank(VDAudioEngine, "Content\\Audio\\Aircraft.xwb");
                ACSoundBank = new SoundBank(VDAudioEngine, "Content\\Audio\\Aircraft.xsb");

                CueRunningEngine = ACSoundBank.GetCue("StartnRunEngine");

                CueRunningEngine2 = ACSoundBank.GetCue("RunningEngine");
                
                CueStallWarning = ACSoundBank.GetCue("StallWarning");
                
                CategoryEngine = VDAudioEngine.GetCategory("Engine");
            }

            /// <summary>
            /// Set by Apply3DSound and cleared by Dispose3DSound; while it is false, cues play
            /// without Apply3D.
            /// </summary>
            private bool bApply3DSound;
            /// <summary>
            /// Set to true on positive thrust and back to false by SoundCutOffEngine.
            /// </summary>
            private bool bEngineStarted = false;

            private bool InsideCockpit = false;
            
            private int RPM = (int)0;
            /// <summary>
            /// Applies the category volume for the current position first. Negative thrust stops
            /// both engine cues, positive thrust drives the start-and-run cue, and zero thrust does
            /// nothing more, so a playing cue keeps its last RPM.
            /// </summary>
            public void SoundEngine(int Thrust, bool InsideCockpit)   //エンジン音アクセッサ
            {
                SetSoundParams(InsideCockpit);

                if (Thrust < 0) //エンジン不動の場合
                {
                    SoundCutOffEngine();
                    return;
                }
                else if (Thrust > 0)
                {
                    if (!bEngineStarted)
                    {
                        bEngineStarted = true;
                    }

                    SoundEngine(Thrust);
                }
            }
            private void SoundEngine(int Thrust)
            {
                // Example: thrust 50 gives 1000 + 0.5 * 1700 = 1850. Nothing clamps thrust here,
                // so 150 would give 3550.
                RPM = RPMMin + (int)(((float)Thrust / 100.0f) * (RPMMax - RPMMin));

                // An InvalidOperationException from any cue call is swallowed, so that frame only
                // skips its sound update.
                try
                {
                    //始動からの起動
                    if (CueRunningEngine.IsStopped || CueRunningEngine.IsStopping)
                    {
                        // A stopped cue cannot be restarted, so a new instance is fetched and,
                        // with 3D sound on, positioned before it plays.
                        CueRunningEngine = ACSoundBank.GetCue("StartnRunEngine");
                        if (bApply3DSound)
                        {
                            CueRunningEngine.Apply3D(ACListener, ACEmitter);
                        }
                    }

                    // Apply3D is called before Play because a positioned cue needs its 3D settings
                    // before it starts, while 3D sound is applied. Once it is playing, only the
                    // RPM variable is updated.
                    if (!CueRunningEngine.IsPlaying)
                    {
                        if (bApply3DSound)
                        {
                            CueRunningEngine.Apply3D(ACListener, ACEmitter);
                        }
                        // On the call that starts the cue, RPM is not sent; the variable is first
                        // updated on the next call, while the cue is playing.
                        CueRunningEngine.Play();
                    }
                    else
                    {
                        // Passes the computed RPM as a float to the cue variable named RPM in the
                        // sound bank.
                        CueRunningEngine.SetVariable("RPM", (float)RPM);
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }

            /// <summary>
            /// Follows the same path as SoundEngine but drives the RunningEngine cue. Both methods
            /// share the RPM field and bEngineStarted, and a negative thrust in either one stops
            /// both cues.
            /// </summary>
            public void SoundRunningEngine(int Thrust, bool InsideCockpit)   //エンジン音アクセッサ
            {
                SetSoundParams(InsideCockpit);

                if (Thrust < 0) //エンジン不動の場合
                {
                    SoundCutOffEngine();
                    return;
                }
                else if (Thrust > 0)
                {
                    if (!bEngineStarted)
                    {
                        bEngineStarted = true;
                    }
                    SoundRunningEngine(Thrust);
                }
            }
            private void SoundRunningEngine(int Thrust)
            {
                // Same mapping as in SoundEngine: thrust 20 gives 1000 + 0.2 * 1700 = 1340.
                RPM = RPMMin + (int)(((float)Thrust / 100.0f) * (RPMMax - RPMMin));

                try
                {
                    //最初から回ってる
                    if (CueRunningEngine2.IsStopped || CueRunningEngine2.IsStopping)
                    {
                        CueRunningEngine2 = ACSoundBank.GetCue("RunningEngine");
                        if (bApply3DSound)
                        {
                            CueRunningEngine2.Apply3D(ACListener, ACEmitter);
                        }
                    }

                    // As with the start cue, a freshly fetched cue is positioned and played, and
                    // RPM is only sent while it is already playing.
                    if (!CueRunningEngine2.IsPlaying)
                    {
                        if (bApply3DSound)
                        {
                            CueRunningEngine2.Apply3D(ACListener, ACEmitter);
                        }
                        CueRunningEngine2.Play();
                    }
                    else
                    {
                        CueRunningEngine2.SetVariable("RPM", (float)RPM);
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }

            /// <summary>
            /// This stops the start-and-run cue and the running-engine cue, using the fade
            /// authored in the sound bank.
            /// </summary>
            private void SoundCutOffEngine()
            {
                bEngineStarted = false;
                // Only cues that are playing are stopped. AsAuthored lets the release set in the
                // bank play out, and the stopping cue is swapped for a fresh one the next time
                // thrust is positive.
                if (CueRunningEngine.IsPlaying)
                {
                    CueRunningEngine.Stop(AudioStopOptions.AsAuthored); //トランジション付きで停止
                }
                if (CueRunningEngine2.IsPlaying)
                {
                    CueRunningEngine2.Stop(AudioStopOptions.AsAuthored);
                }
            }

            /// <summary>
            /// Can be called every frame during a stall: while the warning is playing nothing
            /// happens, so only one instance sounds at a time.
            /// </summary>
            public void PlaySoundStallWarning()
            {
                try
                {
                    if (!CueStallWarning.IsPlaying)
                    {
                        if (CueStallWarning.IsStopped || CueStallWarning.IsStopping)
                        {
                            CueStallWarning = ACSoundBank.GetCue("StallWarning");
                        }

                        // Checked again because the cue may have just been replaced by a new,
                        // unplayed instance.
                        if (!CueStallWarning.IsPlaying)
                        {
                            CueStallWarning.Play();
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
            public void StopSoundStallWarning()
            {
                // Guards against a call before Initialize has fetched the cue.
                if (CueStallWarning != null)
                {
                    if (CueStallWarning.IsPlaying)
                    {
                        CueStallWarning.Stop(AudioStopOptions.AsAuthored); //トランジション付きで停止
                    }
                }
            }

            /// <summary>
            /// Stores the listener and emitter references for later Apply3D calls on newly played
            /// cues. Only the start-and-run cue is repositioned at once if it is playing; the
            /// running-engine cue picks up 3D the next time it starts.
            /// </summary>
            public void Apply3DSound(ref AudioListener Listener, ref AudioEmitter Emitter)  //3D配置アクセッサ
            {
                bApply3DSound = true;

                ACListener = Listener;
                ACEmitter = Emitter;

                if (CueRunningEngine != null)
                {
                    if (CueRunningEngine.IsPlaying)
                    {
                        CueRunningEngine.Apply3D(ACListener, ACEmitter);
                    }
                }

            }

            /// <summary>
            /// Only clears the flag. The stored listener and emitter are kept, and cues started
            /// afterwards play without Apply3D.
            /// </summary>
            public void Dispose3DSound()    //3D解除アクセッサ
            {
                bApply3DSound = false;

            }
            /// <summary>
            /// Records whether the view is inside the cockpit and applies the matching clamped
            /// volume to the Engine category.
            /// </summary>
            private void SetSoundParams(Boolean InsideCockpit) //内部で音属性読み込み，音声カテゴリーに相対音量代入
            {
                if (InsideCockpit)
                {
                    this.InsideCockpit = true;

                    CategoryEngine.SetVolume(_VolumeInside);
                }
                else
                {
                    this.InsideCockpit = false;

                    CategoryEngine.SetVolume(_VolumeOutside);
                }
            }

        }
        class VDAudioMusic   //音楽のためのクラス
        {
            /// <summary>
            /// The first five titles are numbered 0 to 4, and PlayMusic sends that number as
            /// BGMTrans, so reordering these members changes which track plays.
            /// </summary>
            public enum MusicTitle       //楽曲データ(曲名)
            {
                HourOfTriumph,
                OrchestralBuilder,
                Fairies,
                DemoOrch,
                AngelicDisko,

                Medley,

                None
            }

            /// <summary>
            /// None makes Update do nothing, and Medley makes Update restart the medley when it
            /// ends.
            /// </summary>
            private MusicTitle eCurrentMusicTitle = MusicTitle.None;

            private WaveBank MusicWaveBank;            //サウンドプログラミングのWaveBank専 WaveBankはクラスの名称
            private SoundBank MusicSoundBank;          //今回作ったプロジェクトのCueのみを格納

            private Cue CueMedley;              //C#レベルで楽曲データ
            private Cue CueBackgroundMusic;     //メドレー含まない楽曲まとめ
            private Cue CueCurrent;             //Current = 現在の(音楽)
            private AudioCategory CategroyMusic;
            private float _Volume;
            public float Volume
            {
                get
                {
                    return _Volume;
                }
                set
                {
                    // Same clamp as the engine volumes: 3.0 becomes 2.0 and -1.0 becomes 0.0.
                    if (value > 1.0f * 2)
                    {
                        _Volume = 1.0f * 2;    //これで2倍を超えることはない
                    }
                    else if (value < 0.0f)  //if_else if 0より下に行く場合。最低音量の明記
                    {
                        _Volume = 0.0f;    //マイナスであれば音量は0
                    }
                    else
                    {
                        _Volume = value;   //出る音量の入力フィルタ処理済み
                    }


                    CategroyMusic.SetVolume(_Volume);       //カテゴリーの音量を変える
                }
            }

            public void Initialize(AudioEngine VDAudioEngine)       //初期化
            {
                MusicSoundBank = new SoundBank(VDAudioEngine, "Content\\Audio\\Music.xsb");
                //SoundBank音のまとまり 今回の場合は曲。

                //ストリーミング可能なアーカイブの作成
                MusicWaveBank = new WaveBank(VDAudioEngine, "Content\\Audio\\Music.xwb", 0, 4);

                // Updates the engine once after the banks are created, before the category and
                // cues are fetched.
                VDAudioEngine.Update();

                CategroyMusic = VDAudioEngine.GetCategory("Music");

                CueMedley = MusicSoundBank.GetCue("Medley");
                CueBackgroundMusic = MusicSoundBank.GetCue("BackgroundMusic"); //Music.xsb内にて生成した"BackgroundMusic"を呼び出し
            }

            /// <summary>
            /// When the current title is Medley and its cue is no longer playing, PlayMedley
            /// fetches and starts a new instance, so the medley loops for as long as Update keeps
            /// being called.
            /// </summary>
            public void Update()
            {
                if (eCurrentMusicTitle == MusicTitle.None)
                {
                    return;
                }

                if (eCurrentMusicTitle == MusicTitle.Medley)
                {
                    if (!CueMedley.IsPlaying)
                    {
                        PlayMedley();
                    }
                }
            }

            /// <summary>
            /// Medley goes to PlayMedley. Any other title stops the medley and selects the track
            /// through BGMTrans; for example, Fairies sends 2.
            /// </summary>
            public void PlayMusic(MusicTitle MusicTitle)     //公開しているのはこれ  ここで楽曲を選択し音が出る。
            {
                eCurrentMusicTitle = MusicTitle;

                if (MusicTitle == MusicTitle.Medley)     //メドレーの時
                {
                    PlayMedley();
                }
                else
                {
                    if (CueMedley.IsPlaying)
                    {
                        CueMedley.Stop(AudioStopOptions.AsAuthored);
                    }

                    // Setting the variable on the existing cue switches the track while it is
                    // playing.
                    CueBackgroundMusic.SetVariable("BGMTrans", (float)MusicTitle);

                    if (!CueBackgroundMusic.IsPlaying)
                    {
                        // When the background cue is not playing, a fresh instance is fetched and
                        // started, and BGMTrans is set on it again because the new cue does not
                        // carry the value set on the old one.
                        CueBackgroundMusic = MusicSoundBank.GetCue("BackgroundMusic");
                        CueBackgroundMusic.Play();
                        CueBackgroundMusic.SetVariable("BGMTrans", (float)MusicTitle);

                    }

                }

            }

            /// <summary>
            /// Stops background music first so that only one music cue sounds, then starts a fresh
            /// medley cue only if none is playing, so repeated calls do not restart it.
            /// </summary>
            private void PlayMedley() //これはVariable(変数)は持ってない模様
            {
                eCurrentMusicTitle = MusicTitle.Medley;

                if (CueBackgroundMusic.IsPlaying)
                {
                    CueBackgroundMusic.Stop(AudioStopOptions.AsAuthored);
                }

                if (!CueMedley.IsPlaying)
                {
                    CueMedley = MusicSoundBank.GetCue("Medley");
                    CueMedley.Play();
                }


            }

            /// <summary>
            /// The title returns to None only when a cue was actually playing and has been stopped.
            /// </summary>
            public void StopMusic()
            {
                if (CueMedley.IsPlaying)
                {
                    CueMedley.Stop(AudioStopOptions.AsAuthored);

                    eCurrentMusicTitle = MusicTitle.None;
                }

                if (CueBackgroundMusic.IsPlaying)
                {
                    CueBackgroundMusic.Stop(AudioStopOptions.AsAuthored);
                    eCurrentMusicTitle = MusicTitle.None;
                }
            }


        }

        /// <summary>
        /// Sound-effect player with a single explosion cue and its own FX category, loaded in
        /// Initialize.
        /// </summary>
        class VDAudioFX   //効果音のためのクラス
        {
            private WaveBank FXWaveBank;
            private SoundBank FXSoundBank;

            private Cue CueExplo1;
            private AudioCategory CategoryFX;

            private float _Volume;

            public float Volume
            {
                get
                {
                    return _Volume;
                }
                set
                {
                    if (value > 1.0f * 2)
                    {
                        _Volume = 1.0f * 2;    //これで2倍を超えることはない
                    }
                    else if (value < 0.0f)  //if_else if 0より下に行く場合。最低音量の明記
                    {
                        _Volume = 0.0f;    //マイナスであれば音量は0
                    }
                    else
                    {
                        _Volume = value;   //出る音量の入力フィルタ処理済み
                    }


                    // The clamped value goes to the FX category, so it affects every cue in that
                    // category.
                    CategoryFX.SetVolume(_Volume);       //カテゴリーの音量を変える
                }
            }

            public void Initialize(AudioEngine VDAudioEngine)
            {
                FXSoundBank = new SoundBank(VDAudioEngine, "Content\\Audio\\FX.xsb");
                FXWaveBank = new WaveBank(VDAudioEngine, "Content\\Audio\\FX.xwb");

                VDAudioEngine.Update();


                CategoryFX = VDAudioEngine.GetCategory("FX");

                CueExplo1 = FXSoundBank.GetCue("Explo1");

            }

            /// <summary>
            /// A call while the explosion is still playing is ignored, so explosions do not
            /// overlap; once the cue has stopped, a new instance is fetched and played.
            /// </summary>
            public void PlayExplosion()   //爆発SE
            {
                try
                {
                    if (!CueExplo1.IsPlaying) //"Explo1"がまだPlayされていなければ
                    {

                        if (CueExplo1.IsStopped || CueExplo1.IsStopping)
                        {
                            CueExplo1 = FXSoundBank.GetCue("Explo1");
                        }

                        if (!CueExplo1.IsPlaying)
                        {
                            CueExplo1.Play();
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
    }
