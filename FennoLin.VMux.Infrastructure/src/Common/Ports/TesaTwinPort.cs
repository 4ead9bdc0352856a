/*
 * Adapts a wireless measurement base, driven through a ManageCommunication instance from the
 * service locator, to the PortBase interface. InitializePort wires the manager's events,
 * initializes it in BP1000 twin mode, loads saved parameters from TwinBaseConfig.xml and resumes
 * the base search. While search mode is on, box arrival pauses the search and box removal resumes
 * it. SendMessage sends cap channel data over the wireless link or reports a channel timeout. It
 * also keeps _initializedBoxes, a serial-number-to-base-ID map guarded by _lockObject, in step
 * with box add and remove messages. Disconnect and Dispose write the saved parameters back to the
 * same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;
using FennoLin.VMux.Core;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Infrastructure.Models.Devices;
using FennoLin.VMux.Protocols.Globals;
using ZalroLio;
using ZalroLio.CM;
 using FennoLin.Common.Logger;

namespace FennoLin.VMux.Infrastructure.Common.Ports
{
    public sealed class TesaTwinPort:PortBase
    {
        private ManageCommunication _tesaTwinManager;

        /// <summary>
        /// Maps box serial number to base ID, filled from the loaded config and by BOX_ADDED
        /// messages; while it is non-empty Dispose does not close the manager.
        /// </summary>
        private Dictionary<string , int> _initializedBoxes;

        /// <summary>
        /// Guards every read and write of _initializedBoxes.
        /// </summary>
        private object _lockObject;

        public TesaTwinPort()
        {
            _lockObject = new object();
            PortName = TesaTwinGlobals.TesaTwinPortName;

            _initializedBoxes = new Dictionary<string, int>();

            // Initialization runs in the constructor, so a constructed instance has already
            // initialized the manager and started the base search.
            InitializePort();
        }

        public sealed override void InitializePort()
        {
            _tesaTwinManager = ServiceLocator.Current.GetInstance<ManageCommunication>();

            if (_tesaTwinManager == null)
                throw new ArgumentNullException( "_tesaTwinManager" );

            lock (_lockObject)
            {
                // Re-created only when null, so a repeat call keeps recorded boxes; the reload
                // then hits their serials again, Add throws, and the load is logged as failed.
                if (_initializedBoxes == null) _initializedBoxes = new Dictionary<string, int>();
            }

            // Subscribed before Init, so mode changes raised during Init already reach IsPortOpen
            // and the search-mode handler.
            _tesaTwinManager.InitModeChanged += PortOpenedChangedEventHandler;
            _tesaTwinManager.SearchModeChanged += _tesaTwinManager_SearchModeChanged;
            _tesaTwinManager.Init();
            _tesaTwinManager.InitDefaultTwinMode(TULApi.BaseType.BP1000);


            var configLoaded = LoadConfiguration();

            // A failed load is only logged; initialization continues with whatever parameters the
            // manager holds.
            if (configLoaded == false)
                MessageLogger<TesaTwinPort>.LogWarning( "Failed while loadig config file ..." );

            // The search resumes last, after the saved parameters are in place.
            _tesaTwinManager.SearchBase_Resume();
            MessageLogger<TesaTwinPort>.Log( "TesaTwinPort initialized ..." );
        }

        /// <summary>
        /// Communication is attached while search mode is on and detached when it turns off, so box
        /// events are handled only during a search.
        /// </summary>
        private void _tesaTwinManager_SearchModeChanged(bool searchMode)
        {
            MessageLogger<TesaTwinPort>.Log($"Current search mode : {searchMode}");

            if (searchMode)
            {
                _tesaTwinManager.Communication += _tesaTwinManager_Communication;
                return;
            }

            _tesaTwinManager.Communication -= _tesaTwinManager_Communication;
        }

        /// <summary>
        /// BOX_ADDED pauses the search and BOX_REMOVED resumes it; the other listed IDs are
        /// ignored, and any unlisted ID throws inside the manager's event call.
        /// </summary>
        private void _tesaTwinManager_Communication( EVENT_ID eventId , object data )
        {
            switch ( eventId )
            {
                case EVENT_ID.BOX_ADDED:
                    _tesaTwinManager.SearchBase_Pause();
                    MessageLogger<TesaTwinPort>.Log("Box added event occured ... ");
                    break;
                case EVENT_ID.BOX_REMOVED:
                    _tesaTwinManager.SearchBase_Resume();
                    MessageLogger<TesaTwinPort>.Log("Box removed event occured ... ");
                    break;

                case EVENT_ID.MEASURED_VALUE:
                case EVENT_ID.SEND_LAST_VAL:
                case EVENT_ID.BASE_BT_STATE:
                case EVENT_ID.BASE_USB_STATE:
                case EVENT_ID.BASE_CAPTEUR_START_NEW_PIECE:
                case EVENT_ID.BASE_CAPTEUR_END_PIECE:
                case EVENT_ID.BASE_CAPTEUR_END_SEQUENCE:
                case EVENT_ID.IND_INPUT:
                case EVENT_ID.NEW_COMMAND:
                case EVENT_ID.ERROR:
                case EVENT_ID.SLOT_ATTACHED:
                case EVENT_ID.SLOT_DETACHED:
                    break;
                default:
                    throw new ArgumentOutOfRangeException( nameof( eventId ) , eventId , null );
            }
        }

        private void PortOpenedChangedEventHandler(bool isInitModeActivated)
        {
            // The port counts as open exactly while the manager reports init mode active.
            IsPortOpen = isInitModeActivated;
        }

        private bool LoadConfiguration()
        {
            var filePath = $"{AppDirectorySystemInfo.AppDataPath( AppSpecialFolder.Config )}TwinBaseConfig.xml";
            var success = true;

            // A missing file counts as success, since there is nothing to load and the manager
            // keeps its defaults.
            if (File.Exists(filePath) == false) return true;

            try
            {
                // Any exception from reading, deserializing or recording boxes, including a
                // duplicate serial number, turns into false.
                SaveFileContent(filePath);
            }
            catch (Exception ex)
            {
                MessageLogger<TesaTwinPort>.LogError(ex, $"LoadConfiguration Exception Handling");
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Deserializes the file into the manager's SavedParameters, then records every box the
        /// manager lists; a result that is not a cSave becomes null through the as cast.
        /// </summary>
        private void SaveFileContent(string fullPathFileName)
        {
            using (var fileStream = File.OpenRead(fullPathFileName))
            {
                var serializer = new XmlSerializer(typeof(cSave));
                _tesaTwinManager.SavedParameters = serializer.Deserialize(fileStream) as cSave;
            }

            lock (_lockObject)
            {
                foreach (var box in _tesaTwinManager.ListBPWX)
                {
                    // Dictionary.Add throws on a serial number already present.
                    _initializedBoxes.Add( box.SerialNumber , box.BaseID );
                }
            }
        }

        public override void SendMessage(string message)
        {
            // This overload never reaches a device; it hands the message to
            // OnVirtualMuxExecutorReceivedEventHandler with this port as sender.
            OnVirtualMuxExecutorReceivedEventHandler( this , message );
        }

        public override void SendMessage(object messageOwner , string baseId , string message = null)
        {
            // While closed nothing is sent, reported or recorded, including box bookkeeping.
            if (IsPortOpen == false)
                return;
            if (messageOwner is TesaTwinCapChannel channel && !string.IsNullOrEmpty( message ))
            {
                // The channel number becomes a TWIN_CAP slot, then the slot string the wireless
                // send call takes alongside baseId.
                var slot = Conversions.ByteToSlot( BASE.TWIN_CAP , channel.ChannelNumber );
                var sentResult = TULApi.TUL_WirelessCapSendData(baseId , Conversions.SlotToString(slot) , message);
                // A failed send is only logged; the caller is not told.
                if (sentResult == false)
                {
                    MessageLogger<TesaTwinPort>.LogWarning("Can not send cap data! " +
                                          $"Request to twin box : " +
                                          $"\nChannel number : {channel.ChannelNumber}" +
                                          $"\nMessage : {message}" +
                                          $"\nSerial number : {channel.IdNumber}");
                }
                return;
            }

            else if (messageOwner is TesaTwinCapChannel twinCapChannel && string.IsNullOrEmpty( message ))
            {
                // An empty message reports a timeout as received data: virtual channel 7 gives
                // "07" followed by GlobalStrings.ChannelTimeOutString; the device check below then
                // returns.
                OnComportDataReceivedHandler($"{twinCapChannel.VirtualChannelNumber:D2}{GlobalStrings.ChannelTimeOutString}");
            }

            // From here only a TesaTwinDevice with a non-empty message continues; the message
            // names the box event and baseId is looked up as a serial.
            if (!(messageOwner is TesaTwinDevice device) || string.IsNullOrEmpty( message ))
                return;

            switch ( message )
            {
                case "BOX_ADDED":
                    MessageLogger<TesaTwinPort>.Log( "Try to add box id " + baseId +  " in dictionary " );
                    lock (_lockObject)
                    {
                        MessageLogger<TesaTwinPort>.Log($"Boxes in dictionary : {_initializedBoxes.Count}");
                        // This break leaves the switch from inside the lock, so a box already
                        // recorded skips the "added" log.
                        if (_initializedBoxes.ContainsKey(baseId)) break;

                        // A serial the manager does not know yields null, and nothing is stored.
                        var box = _tesaTwinManager.GetBPWXBySerial( baseId );

                        if(box != null)
                            _initializedBoxes.Add(box.SerialNumber , box.BaseID );
                    }

                    MessageLogger<TesaTwinPort>.Log( "Box id " + baseId + " added into dictionary " );
                    break;
                case "BOX_REMOVED":
                    lock ( _lockObject )
                    {
                        if ( _initializedBoxes.ContainsKey( baseId ) ) _initializedBoxes.Remove( baseId );
                    }

                    break;
            }
        }

        public override void Connect()
        {
            if ( _tesaTwinManager == null )
            {
                IsPortOpen = false;
                return;
            }

            // Only mirrors the manager's initialized state; nothing is started here.
            IsPortOpen = _tesaTwinManager.IsInitialized;
        }

        public override void Disconnect()
        {
            if ( _tesaTwinManager == null )
                return;

            MessageLogger< TesaTwinPort >.Log( "Tesa twin port start disconnecting ..." );

            // The file is overwritten only when the manager lists at least one box; with none, an
            // existing file is left as it was.
            if ( _tesaTwinManager.ListBPWX.Count > 0 )
            {
                var serializer = new XmlSerializer( typeof( cSave ) );
                var filePath = $"{AppDirectorySystemInfo.AppDataPath( AppSpecialFolder.Config )}TwinBaseConfig.xml";
                var saveInfo = _tesaTwinManager.SavedParameters;
                using ( var writer = new StreamWriter( filePath ) )
                {
                    serializer.Serialize( writer , saveInfo );
                    writer.Flush();
                }
            }
        }

        public override void Dispose()
        {
            if ( _tesaTwinManager == null )
                return;

            MessageLogger< TesaTwinPort >.Log( "Tesa twin port start disposing ..." );

            if ( _tesaTwinManager.ListBPWX.Count > 0 )
            {
                var serializer = new XmlSerializer( typeof( cSave ) );
                var filePath = $"{AppDirectorySystemInfo.AppDataPath( AppSpecialFolder.Config )}TwinBaseConfig.xml";
                var saveInfo = _tesaTwinManager.SavedParameters;
                using ( var writer = new StreamWriter( filePath ) )
                {
                    serializer.Serialize( writer , saveInfo );
                    writer.Flush();
                }
            }

            lock ( _lockObject )
            {
                // While any box is recorded, Dispose returns here and the manager is not closed.
                if ( _initializedBoxes.Count > 0 )
                    return;
            }

            _tesaTwinManager.Closing();

            MessageLogger< TesaTwinPort >.Log( "Tesa twin port successful closed !" );
        }
    }
}
