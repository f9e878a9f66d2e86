/*
 * Keeps the five line settings of a SerialPort (port name, speed, parity, data bits, stop bits) in
 * a form that a property editor can show. Attributes give display names and default values. Nested
 * TypeConverters supply the drop-down lists and turn the chosen strings back into typed values.
 * The constructor copies the settings from a port and ApplyTo writes them back, so settings can be
 * edited on this object and then applied. Separately, SearchBluetoothPortNames fills a static list
 * from the registry, and that list is shared by every caller; BluetoothPortNames is empty until a
 * search has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.IO.Ports;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace FileManager
{
    public class ComPortSettings
    {
        #region Constructors
        /// <summary>
        /// Constructs a SerialPort with settings, that already exists in provided SerialPort instance
        /// </summary>
        /// <param name="serialPort">SerialPort instance with predefined settings</param>
        public ComPortSettings(SerialPort serialPort)
        {
            // All five fields are overwritten here, replacing the field initializers.
            this.portName = serialPort.PortName;
            this.baudRate = serialPort.BaudRate;
            this.parity = serialPort.Parity;
            this.dataBits = serialPort.DataBits;
            this.stopBits = serialPort.StopBits;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Makes settings contained in this object act on provided SerialPort instance.
        /// </summary>
        /// <param name="serialPort">Port to setup</param>
        public void ApplyTo(SerialPort serialPort)
        {
            // Each assignment is validated by SerialPort as it happens; if one throws, the
            // settings assigned before it stay applied.
            serialPort.PortName = this.portName;
            serialPort.BaudRate = this.baudRate;
            serialPort.Parity = this.parity;
            serialPort.DataBits = this.dataBits;
            serialPort.StopBits = this.stopBits;
        }

        /// <summary>
        /// A static list shared by all callers and refilled in place by each search.
        /// </summary>
        private static List<string> bluetoothPortNames = new List<string>();
        public static bool SearchBluetoothPortNames()
        {
            // Clearing first means a failed search leaves only the names found before the failure,
            // and the method returns false.
            bluetoothPortNames.Clear();

            try
            {
                // checking Bluetooth ports presense in system

                Regex rex;
                RegistryKey rk;

                // reading this key for readonly; do not allow any changes in it!
                rk = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");
                if (null != rk)
                {
                    foreach (string valueName in rk.GetValueNames())
                    {
                        // Matches registry value names such as \Device\BtPort0, ignoring case. The
                        // value data, which holds the COM port name, is what gets stored.
                        rex = new Regex(@"^\\Device\\BtPort[0-9]+$", RegexOptions.IgnoreCase);
                        if (true == rex.IsMatch(valueName))
                        {
                            // A value whose data is null throws here; the exception is caught and
                            // the method returns false.
                            bluetoothPortNames.Add(rk.GetValue(valueName).ToString());
                        }
                    }
                    rk.Close();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the shared list itself, so callers see later searches refill it and any changes
        /// they make affect everyone.
        /// </summary>
        public static List<string> BluetoothPortNames
        {
            get
            {
                return bluetoothPortNames;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each DefaultValue mirrors the matching field initializer; keep the two in step so an
        /// editor treats the initial value as the default.
        /// </summary>
        [DisplayName("Port")]
        [DefaultValue("COM1")]
        [TypeConverter(typeof(PortNameValuesConverter))]
        public string PortName
        {
            get { return this.portName; }
            set { this.portName = value; }
        }

        [DisplayName("Speed")]
        [DefaultValue(19200)]
        [TypeConverter(typeof(BaudRateValuesConverter))]
        public int BaudRate
        {
            get { return this.baudRate; }
            set { this.baudRate = value; }
        }

        /// <summary>
        /// With no DisplayName attribute, the property name itself is shown.
        /// </summary>
        [DefaultValue(Parity.None)]
        [TypeConverter(typeof(ParityValuesConverter))]
        public Parity Parity
        {
            get { return this.parity; }
            set { this.parity = value; }
        }

        [TypeConverter(typeof(DataBitsValuesConverter))]
        [DisplayName("Data bits")]
        [DefaultValue(8)]
        public int DataBits
        {
            get { return this.dataBits; }
            set { this.dataBits = value; }
        }

        [TypeConverter(typeof(StopBitsValuesConverter))]
        [DisplayName("Stop bits")]
        [DefaultValue(StopBits.One)]
        public StopBits StopBits
        {
            get { return this.stopBits; }
            set { this.stopBits = value; }
        }
        #endregion

        #region Connecting values with string representation on the list
        /// <summary>
        /// Returning true from both Supported and Exclusive makes an editor offer a fixed drop-down
        /// and accept only listed values. Conversion from a string picks its target type from the
        /// edited property.
        /// </summary>
        public class StandardValuesConverter : TypeConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                else
                {
                    return base.CanConvertFrom(context, sourceType);
                }
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string)
                {
                    // Needs a context with a PropertyDescriptor; a null context throws before any
                    // conversion.
                    Type propertyType = context.PropertyDescriptor.PropertyType;

                    if (propertyType == typeof(string))
                    {
                        return value as string;
                    }
                    else if (propertyType == typeof(Parity))
                    {
                        // The enum name must match exactly and with the same case: "Odd" gives
                        // Parity.Odd, while "odd" matches nothing and falls through to the base
                        // converter, which rejects it.
                        foreach (Parity item in Enum.GetValues(typeof(Parity)))
                        {
                            if (item.ToString() == value as string)
                            {
                                return item;
                            }
                        }
                    }
                    else if (propertyType == typeof(StopBits))
                    {
                        foreach (StopBits item in Enum.GetValues(typeof(StopBits)))
                        {
                            if (item.ToString() == value as string)
                            {
                                return item;
                            }
                        }
                    }
                    else if (propertyType == typeof(int))
                    {
                        // int.Parse uses the thread's current culture rather than the culture
                        // argument; "19200" gives 19200, and non-numeric text throws
                        // FormatException.
                        return int.Parse(value as string);
                    }
                }

                // Non-string values and other property types go to the base converter.
                return base.ConvertFrom(context, culture, value);
            }
        }

        public class PortNameValuesConverter : StandardValuesConverter
        {
            /// <summary>
            /// The port list is read fresh each time it is requested. The default string sort puts
            /// "COM10" before "COM2".
            /// </summary>
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                List<string> portNames = new List<string>(SerialPort.GetPortNames());
                portNames.Sort();
                return new StandardValuesCollection(portNames);
            }
        }

        public class BaudRateValuesConverter : StandardValuesConverter
        {
            /// <summary>
            /// Only limits the drop-down; the BaudRate property itself accepts any int.
            /// </summary>
            public static readonly int[] StandardValues = new int[] { 300, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(StandardValues);
            }
        }

        public class DataBitsValuesConverter : StandardValuesConverter
        {
            /// <summary>
            /// Only 7 and 8 are offered.
            /// </summary>
            public static readonly int[] StandardValues = new int[] { 7, 8 };

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(StandardValues);
            }
        }

        public class ParityValuesConverter : StandardValuesConverter
        {
            /// <summary>
            /// Mark and Space are not offered.
            /// </summary>
            public static readonly Parity[] StandardValues = new Parity[] { Parity.None, Parity.Odd, Parity.Even };

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(StandardValues);
            }
        }

        public class StopBitsValuesConverter : StandardValuesConverter
        {
            /// <summary>
            /// None and OnePointFive are not offered.
            /// </summary>
            public static readonly StopBits[] StandardValues = new StopBits[] { StopBits.One, StopBits.Two };

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(StandardValues);
            }
        }
        #endregion

        #region Private members
        /// <summary>
        /// The class's single constructor overwrites all five fields, so these values matter only
        /// as the counterparts of the DefaultValue attributes.
        /// </summary>
        private string portName = "COM1";
        private int baudRate = 19200;
        private Parity parity = Parity.None;
        private int dataBits = 8;
        private StopBits stopBits = StopBits.One;
        #endregion

    }
}
