/*
 * Holds the identifier, serial number and a flag for one BLE channel entry as a mutable value type
 * with plain get/set properties.
 */
namespace FennoLin.VMux.Infrastructure.Models.Channels.ViewModels
{
    /// <summary>
    /// Because this is a struct, assigning or passing it copies all three fields, so setting a
    /// property on a copy leaves the source value unchanged.
    /// </summary>
    public struct BleTesaData
    {
        private string _id;
        public string Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }
        private string _serialNumber;
        public string SerialNumber
        {
            get
            {
                return this._serialNumber;
            }
            set
            {
                this._serialNumber = value;
            }
        }
        private bool _isTesaChannel;
        public bool IsTesaChannel
        {
            get
            {
                return this._isTesaChannel;
            }
            set
            {
                this._isTesaChannel = value;
            }
        }
    }
}
