using System;
using System.Text;
using SymCamera;
using System.Runtime.Serialization;

namespace QUARIRIA.ZallaRio.PTZTours
{
    /// <summary>
    /// Fields are written and read by name, so a stream that lacks any of them still loads, and
    /// that field keeps the value set by the chained default constructor.
    /// </summary>
    [Serializable]
    public class PTZPresetData : IPTZPresetData, ISerializable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { set; get; }

        /// <summary>
        /// Gets or sets the preset data.
        /// </summary>
        /// <value>The preset data.</value>
        public string PresetData { set; get; }

        /// <summary>
        /// Gets or sets the unique reference.
        /// </summary>
        /// <value>The unique reference.</value>
        public string UniqueReference { get; set; }

		/// <summary>
		/// Gets or sets the preset ID.
		/// </summary>
		/// <value>The preset ID.</value>
		public string PresetId { get; set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PTZPresetData"/> class.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="number">The number.</param>
        public PTZPresetData(string description, int number)
        {
            // Both values come from the number, e.g. 5 gives "5" and "5". Two presets built from
            // the same number therefore share a UniqueReference, unlike the string constructor,
            // which always assigns a new GUID.
            Description = description;
			PresetData = number.ToString();
            UniqueReference = PresetData;
        }
        // Deserialization constructor.
        protected PTZPresetData(SerializationInfo info, StreamingContext context) : this()
        {
            if (info == null)
                throw new System.ArgumentNullException("info");

            // The code walks the entries present instead of calling GetString for each name,
            // because GetString throws SerializationException for a name that was never stored,
            // e.g. a stream without PresetId.
            foreach (SerializationEntry item in info)
            {
                switch(item.Name)
                {
                    case "Description":
                        Description = info.GetString("Description");
                        break;
                    case "PresetData":
                        PresetData = info.GetString("PresetData");
                        break;
                    case "UniqueReference":
                        UniqueReference = info.GetString("UniqueReference");
                        break;
		            case "PresetId":
			            PresetId = info.GetString("PresetId");
			            break;
                }
            }
            // this() already set a GUID, but a stored null or empty reference overwrites it, so a
            // fresh one is generated here.
            if(string.IsNullOrEmpty(UniqueReference))
            {
                UniqueReference = System.Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PTZPresetData"/> class.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="presetData">The PTZ preset data.</param>
        public PTZPresetData(string description, string presetData)
        {
            Description = description;
            PresetData = presetData;
            UniqueReference = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PTZPresetData"/> class.
        /// </summary>
        public PTZPresetData()
            : this("No Preset Description", "")
        { }
        // Serialization function.
        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand,
            SerializationFormatter = true)]
        protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These names must match the case labels in the deserialization constructor, or the
            // value is silently dropped on load.
            info.AddValue("Description", Description);
            info.AddValue("PresetData", PresetData);
            info.AddValue("UniqueReference", UniqueReference);
            info.AddValue("PresetId", PresetId);
        }

        // Implement this method to serialize data. The method is called 
        // on serialization.
        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.LinkDemand,
            Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new System.ArgumentNullException("info");
            // This forwards to the protected virtual method so derived classes can add their own
            // entries.
            GetObjectData(info, context);
        }
    }
}
