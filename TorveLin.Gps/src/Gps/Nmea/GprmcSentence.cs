/*
 * Reads and writes NMEA $GPRMC sentences. The text constructor lets the base class split the
 * sentence into Words, then reads time, fix status, position, speed, bearing and magnetic
 * variation from fixed word positions, using empty values for blank or absent words. The value
 * constructor goes the other way: it stores the values, formats them into a comma-separated
 * string, and passes it to SetSentence and then SetChecksum. The only writable shared state is
 * MaximumPrecisionDigits.
 */
using System;
using System.Text;
using TorveLin;

namespace TorveLin.Gps.Nmea
{
	public sealed class GprmcSentence : NmeaSentence 
	{
		#region Member Variables and Constructors

		private DateTime pUtcDateTime;
		
		private bool pIsFixObtained;
		
		private Position pPosition;
		
		private Speed pSpeed;
		
		private Azimuth pBearing;
		
		private Longitude pMagneticVariation;
		
		/// <summary>
		/// Sets how many minute-fraction digits the value constructor writes for each coordinate;
		/// with 4 the latitude pattern is "hhmm.mmmm". Because the field is static and writable, a
		/// change affects every sentence built afterwards. Static initializers run in text order,
		/// so it is already 4 when Empty is built.
		/// </summary>
		public static int MaximumPrecisionDigits = 4;
		
		public GprmcSentence( string sentence )
			: base( sentence )
		{
			// If the text is invalid and partial parsing is off, every field gets its empty value
			// and parsing stops, with pIsFixObtained left false. If partial parsing is allowed, an
			// invalid sentence is still read word by word.
			if( !IsValid && !NmeaSentence.IsPartialSentenceParsingAllowed )
			{
				pUtcDateTime = System.DateTime.MinValue;
            	pPosition = Position.Empty;
            	pSpeed = Speed.Empty;
            	pBearing = Azimuth.Empty;
            	pMagneticVariation = Longitude.Empty;
			
				return;
			}

			try
			{
				// Words[0] contains the sentence identifier.
				
				// Check for a valid string time stamp
				// specified as "hhmmss.sss".
				if( WordCount > 1 && Words[1].Length != 0 )
				{
					// For "123519.25" this gives hour 12, minute 35, seconds 19.25, second 19 and
					// millisecond Convert.ToInt32(0.25 * 1000) = 250.
					int hour = int.Parse( Words[1].Substring( 0, 2 ), NmeaSentence.NmeaCultureInfo );
					int minute = int.Parse( 
						Words[1].Substring( 2, 2 ), 
						NmeaSentence.NmeaCultureInfo 
						);
					float seconds = float.Parse( Words[1].Substring( 4 ), NmeaSentence.NmeaCultureInfo );
					int second = NmeaSentence.Truncate( seconds ) % 60;
					int millisecond = Convert.ToInt32( ( seconds - second ) * 1000.0 );
					
					int day;
					int month;
					int year;
					
					// The date may not be present.  If so, assume the current UTC date.
					if( WordCount > 9 && Words[9].Length > 0 )
					{
						day = int.Parse( Words[9].Substring( 0, 2 ), NmeaSentence.NmeaCultureInfo );
						month = int.Parse( Words[9].Substring( 2, 2 ), NmeaSentence.NmeaCultureInfo );
						// The date word is "ddmmyy", and the two-digit year is placed in the
						// 2000s, so "99" becomes 2099.
						year = int.Parse( Words[9].Substring( 4, 2 ), NmeaSentence.NmeaCultureInfo ) + 2000;
					}
					else
					{
						DateTime now = DateTime.UtcNow;
						
						day = now.Day;
						month = now.Month;
						year = now.Year;
					}
				
					pUtcDateTime = new DateTime(
						year, 
						month, 
						day, 
						hour, 
						minute, 
						second, 
						millisecond,
						DateTimeKind.Utc
						);
				}
				else
				{
					// Default to an empty date that cannot be used.
					pUtcDateTime = System.DateTime.MinValue;
				}

            	// Check for fix information.
            	if( WordCount > 2 && Words[2].Length != 0 )
            	{
                	// Only "A" counts as a fix. Any other non-empty status gives false, and an
                	// empty word leaves the default of false.
                	pIsFixObtained = Words[2] == "A";
            	}
            
            	// Check for a position.
            	if( WordCount > 6 && Words[6].Length != 0 )
            	{
                	// Latitude takes its first two characters as degrees and the rest as minutes;
                	// longitude takes its first three. So "4807.038" is 48 degrees 7.038 minutes.
                	// Any hemisphere other than "N" becomes south, and any other than "E" becomes
                	// west.
                	pPosition = new Position(
                    	new Latitude(
                        	int.Parse( Words[3].Substring( 0, 2 ), NmeaSentence.NmeaCultureInfo ),
                        	double.Parse( Words[3].Substring( 2 ), NmeaSentence.NmeaCultureInfo ),
                        	( Words[4] == "N" ? LatitudeHemisphere.North : LatitudeHemisphere.South )
                        	),
                    	new Longitude(
                        	int.Parse( Words[5].Substring( 0, 3 ), NmeaSentence.NmeaCultureInfo ),
                        	double.Parse( Words[5].Substring( 3 ), NmeaSentence.NmeaCultureInfo ),
                        	( Words[6] == "E" ? LongitudeHemisphere.East : LongitudeHemisphere.West )
                        	)
                   		);
            	}
            	else
            	{
                	pPosition = Position.Empty;
            	}
            
            	// Check for velocity information.
            	if( WordCount > 7 && Words[7].Length != 0 )
            	{
                	// The sentence gives speed in knots, and ToLocalUnitType decides the unit that
                	// is stored.
                	pSpeed = new Speed( double.Parse( Words[7], NmeaSentence.NmeaCultureInfo ), SpeedUnit.Knots ).ToLocalUnitType();
            	}
            	else
            	{
                	pSpeed = Speed.Empty;
            	}

            	if( WordCount > 8 && Words[8].Length != 0 )
            	{
                	pBearing = Azimuth.Parse( Words[8], NmeaSentence.NmeaCultureInfo );
            	}
            	else
            	{
                	pBearing = Azimuth.Empty;
            	}

            	// Variation needs both its value in word 10 and its direction in word 11. If
            	// either is blank, or there are 11 or fewer words, it is empty.
            	if( WordCount > 11 && Words[10].Length != 0 && Words[11].Length != 0 )
            	{
                	pMagneticVariation = new Longitude(
	                    double.Parse( Words[10], NmeaSentence.NmeaCultureInfo ),
    	                ( Words[11] == "E" ? LongitudeHemisphere.East : LongitudeHemisphere.West )
    	                );
            	}
            	else
            	{
                	pMagneticVariation = Longitude.Empty;
            	}
        	}
        	catch( Exception exception )
        	{
            	// Any failure above, such as a word too short for Substring or an impossible
            	// DateTime, is rethrown with the original exception as the inner one.
            	throw new NmeaSentenceException( this, "A $GPRMC sentence contained unrecognizable data.", exception );
        	}
        }
        
        /// <summary>
        /// Decodes the whole array as ASCII and parses it like the text constructor; a null array
        /// throws.
        /// </summary>
        public GprmcSentence( byte[] bytes )
        	: this( Encoding.ASCII.GetString( bytes, 0, bytes.Length ) )
        {
        	;
        }
        
		public GprmcSentence( 
        	DateTime         utcDateTime,
        	bool             isFixObtained,
        	Position         position, 
        	Speed            speed, 
        	Azimuth          bearing,
        	Longitude        magneticVariation
        	)
        {
        	pUtcDateTime = utcDateTime;
        	pIsFixObtained = isFixObtained;
        	// The position is rounded with RoundToNmea before it is stored, so Position can differ
        	// slightly from the argument.
        	pPosition = NmeaSentence.RoundToNmea( position );
        	pSpeed = speed;
        	pBearing = bearing;
        	pMagneticVariation = magneticVariation;
        
            StringBuilder sb = new StringBuilder();
            sb.Append( "$GPRMC," );
            // Each time part is zero-padded, so 9:05:03.007 is written as "090503.007".
            sb.Append( UtcDateTime.Hour.ToString( NmeaSentence.NmeaCultureInfo ).PadLeft( 2, '0' ) );
            sb.Append( UtcDateTime.Minute.ToString( NmeaSentence.NmeaCultureInfo ).PadLeft( 2, '0' ) );
            sb.Append( UtcDateTime.Second.ToString( NmeaSentence.NmeaCultureInfo ).PadLeft( 2, '0' ) );
            sb.Append( "." );
            sb.Append( UtcDateTime.Millisecond.ToString( NmeaSentence.NmeaCultureInfo ).PadLeft( 3, '0' ) );
            sb.Append( "," );

            if( pIsFixObtained )
            {
            	sb.Append( "A" );
            }
            else
            {
            	sb.Append( "V" );
            }
            
            sb.Append(",");
            	// The minus sign is stripped because the "i" format writes the hemisphere letter
            	// into the next field.
            	sb.Append(
                	Position.Latitude.ToString( "hhmm." + "".PadLeft( MaximumPrecisionDigits, 'm' ), NmeaSentence.NmeaCultureInfo ).Replace( "-", "" )
                	);
            sb.Append( "," );
            sb.Append( this.Position.Latitude.ToString( "i" ) );
            sb.Append( "," );
            
            sb.Append(
                	Position.Longitude.ToString( "hhhmm." + "".PadLeft( MaximumPrecisionDigits, 'm' ), NmeaSentence.NmeaCultureInfo ).Replace( "-", "" )
                	);
            sb.Append( "," );
            sb.Append( this.Position.Longitude.ToString( "i" ) );
            sb.Append( "," );

            sb.Append(
                Speed.ToKnots().ToString( "v.v", NmeaSentence.NmeaCultureInfo )
                );
            sb.Append( "," );
            
            sb.Append( Bearing.ToString( "d.d", NmeaSentence.NmeaCultureInfo ) );
            sb.Append( "," );
            // The year is padded to four digits and its last two kept, so year 1 of
            // DateTime.MinValue gives "01".
            sb.Append( UtcDateTime.Day.ToString( NmeaSentence.NmeaCultureInfo ).PadLeft( 2, '0' ) );
            sb.Append( UtcDateTime.Month.ToString( NmeaSentence.NmeaCultureInfo ).PadLeft( 2, '0' ) );
            
            // Convert four-digit year to two digits.
            sb.Append( UtcDateTime.Year.ToString( NmeaSentence.NmeaCultureInfo ).PadLeft( 4, '0' ).Substring( 2, 2 ) );
            sb.Append( "," );
            
            sb.Append( MagneticVariation.ToString( "d.d", NmeaSentence.NmeaCultureInfo ).Replace( "-", "" ) );
            sb.Append( "," );
            sb.Append( MagneticVariation.ToString( "i" ) );

            SetSentence( sb.ToString() );
            // SetChecksum is called only after SetSentence has stored the assembled text.
            SetChecksum();
        }
		
		public static GprmcSentence Parse( string sentence )
		{
			return new GprmcSentence( sentence );
		}
		
		#endregion

        /// <summary>
        /// Built through the value constructor from empty values and a false fix flag.
        /// </summary>
        public static readonly GprmcSentence Empty 
        	= new GprmcSentence( System.DateTime.MinValue, false, Position.Empty, Speed.Empty, Azimuth.Empty, Longitude.Empty );

		#region Public Properties
		
		public DateTime UtcDateTime
		{
			get
			{
				return pUtcDateTime;
			}
		}
		
		public bool IsFixObtained
		{
			get
			{
				return pIsFixObtained;
			}
		}
		
		public Position Position
		{
			get
			{
				return pPosition;
			}
		}
		
		public Speed Speed
		{
			get
			{
				return pSpeed;
			}
		}
		
		public Azimuth Bearing
		{
			get
			{
				return pBearing;
			}
		}

        public Longitude MagneticVariation
        {
            get
            {
                return pMagneticVariation;
            }
        }
        
		#endregion
		
		#region Public Virtual Properties

		public override bool IsSupported
		{
			get
			{
				return true;
			}
		}
		
		#endregion
	}
}
