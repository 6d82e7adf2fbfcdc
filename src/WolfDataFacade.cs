using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.Collections;

/// <summary>
/// Legacy binary saves record the assembly name from the build that wrote them. This binder swaps
/// in the running assembly so the same type names still resolve.
/// </summary>
sealed class VersionConfigToNamespaceAssemblyObjectBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        Type typeToDeserialize = null;

        try
        {
            // Get the type using the typeName and assemblyName
            string currentAssembly = System.Reflection.Assembly.GetExecutingAssembly().FullName;
            assemblyName = currentAssembly;

            // Type.GetType returns null for an unknown name, and the formatter then decides what
            // to do with that.
            typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
        }
        catch (Exception exception)
        {
            throw exception;
        }
        finally
        {
        }

        return typeToDeserialize;
    }
}


/// <summary>
/// WolfDataFacade is a simple object that stores the information intended to be stored in a saved game.
/// The facade is serializable but the classes which it references may not be serializable. Additionally,
/// It contains serialization callbacks to control serialization when using the .NET serialization library.
/// </summary>
[System.Serializable]
public class WolfDataFacade : ISerializable {
	public int id;
    public string fileName = "Not set";
    public string modified;
    public SaveGameCategory category;
	public string combuId = "-1";
	public string combuUserId = "-1";
	
	// Pelt properties
	public Sex sex;
	public float tintSelection;
    public float graySelection;
    public Color color;
    public int peltPackageIndex; //The pelt package the user has chosen
    public int peltIndexInPackage; //The index of the pelt inside of the package
	
	// Body customization properties
	public float speed;
	public float strength;
	public float stamina;
	
	public int howlIndex; //The selected howl (if present)
	public int bodyExtraIndex; //The selected body extra attr (if present)
	
	public float speedModifier;
	public float strengthModifier;
	public float staminaModifier;
	public float size;
	
	// Experience properties
	public int experience;
	
	// Statistics
	public SaveGameFacade.WolfStats stats;

    public string wolfFilePath;

    public WolfDataFacade()
    {
        wolfFilePath = "Wolf";
    }


	/// <summary>
	/// Fields up to Combu User Id are optional, so older saves still load with defaults. Every
	/// field from Sex on is required, and a missing one throws out of the constructor.
	/// </summary>
	public WolfDataFacade(SerializationInfo info, StreamingContext ctxt)
	{
		try
		{
			this.id					= (int)info.GetValue("ID", typeof(int));
		}
		catch
		{
			this.id = 0;
		}

		try
		{
            modified = (string)info.GetValue("Modified", typeof(string));
		}
		catch
		{
			modified = "0";
		}

        // New fields for Combu integration. If this data is not present
        // in older saved games, these exceptions will be caught and
        // default values are used.
        try
        {
            // These three are read as a group. If any one is missing, fileName and combuId reset
            // together. Category keeps whatever was read before the failure.
            fileName = (string)info.GetValue("File Name", typeof(string));
            category = (SaveGameCategory)(int)info.GetValue("Category", typeof(int));
			combuId	= (string)info.GetValue("Combu Id", typeof(string));
        }
        catch
        {
            fileName = "";
			combuId = "-1";
        }

		try
		{
			this.combuUserId = (string)info.GetValue("Combu User Id", typeof(string));
		}
		catch
		{
			this.combuUserId = "-1";
		}

		this.sex					= (Sex)(int)info.GetValue("Sex", typeof(Sex));
		this.tintSelection			= (float)info.GetValue("Tint Selection", typeof(float));
        this.graySelection          = (float)info.GetValue("Gray Selection", typeof(float));

		// Color is stored as four separate floats, not as one Unity Color value.
		this.color.r 				= (float)info.GetValue("Color.r", typeof(float));
		this.color.g 				= (float)info.GetValue("Color.g", typeof(float));
		this.color.b 				= (float)info.GetValue("Color.b", typeof(float));
		this.color.a 				= (float)info.GetValue("Color.a", typeof(float));

		this.peltPackageIndex 		= (int)info.GetValue("Pelt Package Index", typeof(int));
		this.peltIndexInPackage 	= (int)info.GetValue("Pelt Index In Package", typeof(int));

		this.howlIndex 		        = (int)info.GetValue("Howl Index", typeof(int));
		this.bodyExtraIndex 		= (int)info.GetValue("Body Extra Index", typeof(int));

		this.speed 					= (float)info.GetValue("Speed", typeof(float));
		this.strength 				= (float)info.GetValue("Strength", typeof(float));
		this.stamina 				= (float)info.GetValue("Stamina", typeof(float));

		this.speedModifier 			= (float)info.GetValue("Speed Modifier", typeof(float));
		this.strengthModifier 		= (float)info.GetValue("Strength Modifier", typeof(float));
		this.staminaModifier 		= (float)info.GetValue("Stamina Modifier", typeof(float));
		this.size 					= (float)info.GetValue("Size", typeof(float));

		this.experience 			= (int)info.GetValue("Experience", typeof(int));

		this.stats 					= (SaveGameFacade.WolfStats)info.GetValue("Statistics", typeof(SaveGameFacade.WolfStats));
	}
	
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		info.AddValue("ID", 				this.id);
        info.AddValue("Modified", 			this.modified);
        // New field for Combu integration.
        info.AddValue("File Name",          this.fileName);
        info.AddValue("Category",           (int)this.category);
        info.AddValue("Combu Id",           this.combuId);
		info.AddValue("Combu User Id",   this.combuUserId);
		
		info.AddValue("Sex", 					this.sex);
        info.AddValue("Tint Selection",			this.tintSelection);
        info.AddValue("Gray Selection",			this.graySelection);

		info.AddValue("Color.r", 				this.color.r);
		info.AddValue("Color.g", 				this.color.g);
		info.AddValue("Color.b", 				this.color.b);
		info.AddValue("Color.a", 				this.color.a);

		info.AddValue("Pelt Package Index", 	this.peltPackageIndex);
		info.AddValue("Pelt Index In Package",	this.peltIndexInPackage);

        info.AddValue("Howl Index",				this.howlIndex);
        info.AddValue("Body Extra Index",		this.bodyExtraIndex);
		
		info.AddValue("Speed", 					this.speed);
		info.AddValue("Strength", 				this.strength);
		info.AddValue("Stamina", 				this.stamina);
		
		info.AddValue("Speed Modifier", 		this.speedModifier);
		info.AddValue("Strength Modifier", 		this.strengthModifier);
		info.AddValue("Stamina Modifier", 		this.staminaModifier);
		info.AddValue("Size", 					this.size);
		
		info.AddValue("Experience", 			this.experience);
		
		info.AddValue("Statistics", 			this.stats);
	}

    /// <summary>
    /// pack the wolf data into a hashtable that can be passed to our JSON serializer in a Want object, for uploading to the
    /// server. It is also used in the process of serializing the wolf data to local storage.
    /// </summary>
    /// <returns>the Wolf object packed into a hashtable</returns>
    public Hashtable GetJSONData()
    {
        Hashtable wolfData = new Hashtable();
        wolfData.Add("ID", this.id);
        wolfData.Add("Modified", this.modified);
        // New field for Combu integration.
        wolfData.Add("File Name", this.fileName);
        wolfData.Add("Category", (int)this.category);
        wolfData.Add("Combu Id", this.combuId);
        wolfData.Add("Combu User Id", this.combuUserId);

        // The enum is stored as an int so the JSON holds a plain number that DeserializeJSONData
        // can parse back.
        wolfData.Add("Sex", (int)this.sex); // convert enum value to an int - see .save file format
        wolfData.Add("Tint Selection", this.tintSelection);
        wolfData.Add("Gray Selection", this.graySelection);

        wolfData.Add("Color.r", this.color.r);
        wolfData.Add("Color.g", this.color.g);
        wolfData.Add("Color.b", this.color.b);
        wolfData.Add("Color.a", this.color.a);

        wolfData.Add("Pelt Package Index", this.peltPackageIndex);
        wolfData.Add("Pelt Index In Package", this.peltIndexInPackage);

        wolfData.Add("Howl Index", this.howlIndex);
        wolfData.Add("Body Extra Index", this.bodyExtraIndex);

        wolfData.Add("Speed", this.speed);
        wolfData.Add("Strength", this.strength);
        wolfData.Add("Stamina", this.stamina);

        wolfData.Add("Speed Modifier", this.speedModifier);
        wolfData.Add("Strength Modifier", this.strengthModifier);
        wolfData.Add("Stamina Modifier", this.staminaModifier);
        wolfData.Add("Size", this.size);

        wolfData.Add("Experience", this.experience);

        // Stats are nested as their own hashtable. A null stats field throws here.
        wolfData.Add("Statistics", this.stats.GetJSONData());

        return wolfData;
    }

    /// <summary>
    /// Convert the JSON string into a list of wolf data, each of which is stored in a hashtable. Then
    /// construct individual Wolf objects based on the hashtable.
    /// </summary>
    /// <param name="JSON">id</param>
    /// <returns></returns>
    public static WolfDataFacade DeserializeJSONData(string JSON)
    {
        WolfDataFacade wolfData = new WolfDataFacade();
        // MiniJSON returns numbers as boxed values, so each field is converted through ToString
        // and Parse rather than cast.
        Hashtable jsonWolf = MiniJsonExtensions.hashtableFromJson(JSON);

        if (jsonWolf.ContainsKey("ID"))
        {
            wolfData.id = int.Parse(jsonWolf["ID"].ToString());
        }
        else
        {
            wolfData.id = 0;
        }

        if (jsonWolf.ContainsKey("Modified"))
        {
            wolfData.modified = jsonWolf["Modified"].ToString();
        }
        else
        {
            wolfData.modified = "0";
        }

        // The presence of "Combu Id" is taken to mean "File Name" and "Category" are also present.
        // A file with only Combu Id throws on those reads.
        if (jsonWolf.ContainsKey("Combu Id"))
        {
            wolfData.fileName = jsonWolf["File Name"].ToString();
            wolfData.category = (SaveGameCategory)(int.Parse(jsonWolf["Category"].ToString()));
            wolfData.combuId = jsonWolf["Combu Id"].ToString();
        }
        else
        {
            wolfData.fileName = "";
            wolfData.combuId = "-1";
        }
		
		if(jsonWolf.Contains("Combu User Id"))
		{
			wolfData.combuUserId = jsonWolf["Combu User Id"].ToString();
		}
		else
		{
			wolfData.combuUserId = "-1";
		}

        // From here on every key is required. A missing key or an unparsable value throws, and
        // DeserializeFacadeDataUsingJSON turns that into a null result.
        wolfData.sex = (Sex)(int.Parse(jsonWolf["Sex"].ToString()));
        wolfData.tintSelection = float.Parse(jsonWolf["Tint Selection"].ToString());
        wolfData.graySelection = float.Parse(jsonWolf["Gray Selection"].ToString());

        wolfData.color = new Color(float.Parse(jsonWolf["Color.r"].ToString()),
                                    float.Parse(jsonWolf["Color.g"].ToString()),
                                    float.Parse(jsonWolf["Color.b"].ToString()),
                                    float.Parse(jsonWolf["Color.a"].ToString()));

        wolfData.peltPackageIndex = int.Parse(jsonWolf["Pelt Package Index"].ToString());
        wolfData.peltIndexInPackage = int.Parse(jsonWolf["Pelt Index In Package"].ToString());

        wolfData.howlIndex = int.Parse(jsonWolf["Howl Index"].ToString());
        wolfData.bodyExtraIndex = int.Parse(jsonWolf["Body Extra Index"].ToString());

        wolfData.speed = float.Parse(jsonWolf["Speed"].ToString());
        wolfData.strength = float.Parse(jsonWolf["Strength"].ToString());
        wolfData.stamina = float.Parse(jsonWolf["Stamina"].ToString());

        wolfData.speedModifier = float.Parse(jsonWolf["Speed Modifier"].ToString());
        wolfData.strengthModifier = float.Parse(jsonWolf["Strength Modifier"].ToString());
        wolfData.staminaModifier = float.Parse(jsonWolf["Stamina Modifier"].ToString());
        wolfData.size = float.Parse(jsonWolf["Size"].ToString());

        wolfData.experience = int.Parse(jsonWolf["Experience"].ToString());

        wolfData.stats = SaveGameFacade.WolfStats.DeserializeJSONData(
            MiniJsonExtensions.toJson(jsonWolf["Statistics"] as Hashtable));
        return wolfData;
	}


	/**
	 * Create a new WolfDataFacade with a default, pseudo-random ID
	 */
    public static WolfDataFacade NewWolf(string wolfFilePath)
    {
        WolfDataFacade ret = new WolfDataFacade();
        ret.wolfFilePath = wolfFilePath;
		// The id can be negative. Random.Range with ints excludes the upper bound, so the largest
		// possible id is Int32.MaxValue - 2.
		ret.id = UnityEngine.Random.Range(System.Int32.MinValue, System.Int32.MaxValue - 1);
        return ret;
	}

    /// <summary>
    /// The double negation returns exactly what the JSON writer returns. T is not used for
    /// dispatch: Data must be a WolfDataFacade.
    /// </summary>
    public static bool Serialize<T>(T Data, string Filename)
    {
        bool returnValue = false;
        returnValue = !SerializeFacadeDataUsingJSON(Data as WolfDataFacade, Filename);

       
        return !returnValue;
    }

	/**
	 * Deserialize WolfData.
	 * 
	 * NOTE: This assumes WolfData will always be in the correct format.
	 */
    public static T Deserialize<T>(string Filename)
	{
        string fileName = Filename;
        T returnValue;

        returnValue = default(T);

        if (File.Exists(fileName))
        {
            //	Open our filestream
            FileStream theStream = null;
            try
            {
                theStream = new FileStream(fileName, FileMode.Open);
            }
            catch (IOException Ex)
            {
                Debug.LogError("Failed to open file stream: " + Ex.Message);
            }   // end try
            catch (Exception ex)
            {
                Debug.LogError("FOUND EXCEPTION in Deserialize opening stream: " + ex.GetType());
            }   // end catch

            if (theStream != null)
            {
                try
                {
                    //	Create our formatter
                    IFormatter formatter = new BinaryFormatter();

                    returnValue = (T)formatter.Deserialize(theStream);
                }
                catch (SerializationException Ex)
                {
                    Debug.LogError("Serializer: failed to deserialize \"{" + Filename + "}\". Reason: {" + Ex.Message + "}");
                    return default(T);
                }   // end try
                catch (Exception ex)
                {
                    Debug.LogError("FOUND EXCEPTION in Deserialize in BinaryFormatter: " + ex.GetType());
                    return default(T);
                }   // end catch
                finally
                {
                    // The stream is closed on both success and failure. An open failure above
                    // leaves theStream null and skips this block.
                    theStream.Close();
                }   // end try
            }   // end if
        }   // end if

        return returnValue;
    }

	public void Persist(bool updateTimestamp = true) {
        try
        {
            if (updateTimestamp)
            {
                // Ticks from local time are stored as a string. CanBeLoaded parses them with
                // long.Parse, and the lists sort by them.
                modified = DateTime.Now.Ticks.ToString();
            }
            Serialize<WolfDataFacade>(this, wolfFilePath);
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to save game: " + e);
        }
		
		// The cache is marked dirty even when the write failed.
		SaveUtil.UpdateCache();
	}

    /// <summary>
    /// Only an IOException returns false. Other exceptions go up to the caller, and Persist catches
    /// them.
    /// </summary>
    protected static bool SerializeFacadeDataUsingJSON(WolfDataFacade sg, string fileName)
    {
        // Pack the data into hashtable using the GetJSONData function
        Hashtable wolfData = sg.GetJSONData();

        //Serialize the data into JSON string using MiniJSON functions.
        // Till now data remains normal...
        // Apply Encryption on it and then save to the file.
        bool returnValue = true;
        try
        {
            // Apply Encryption here...
            string henryFormatText = MiniJsonExtensions.friendlyFormatJson(MiniJsonExtensions.toJson(wolfData));
            // The same ApplyXOR call is used to read the file back, so reading and writing must
            // keep using the same transform.
            string cyphertext = Encryption.ApplyXOR(henryFormatText);
            File.WriteAllText(fileName, cyphertext);

        }
        catch (IOException)
        {
            returnValue = false;
        }
        return returnValue;
    }

    protected static WolfDataFacade DeserializeFacadeDataUsingJSON(string Filename)
    {
        WolfDataFacade facadeData = new WolfDataFacade();

        string fileName = Filename;
        // A missing file returns a freshly constructed default wolf, not null.
        if (File.Exists(fileName))
        {
            string JSONData = string.Empty;
            try
            {
                JSONData = File.ReadAllText(Filename);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception caught in DeserializeFacadeDataForMobile() while reading from the file: " + ex);
                return null;
            }

            // Try to deserialize - if the file isn't a wolf file, deserialization throws an exception
            try
            {
                // A plaintext wolf file always contains the key "Speed", so its presence marks an
                // unencrypted file. The check assumes encrypted text never contains that word.
                if (JSONData.Contains("Speed"))
                {
                    // No encryption.
                    facadeData = DeserializeJSONData(JSONData);
                }
                else
                {
                    // Apply Decryption on the data here..
                    string plainText = Encryption.ApplyXOR(JSONData);
                    facadeData = DeserializeJSONData(plainText);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Something went wrong while deserializing the JSON " + Filename + ": " + e + e.StackTrace);
                // Parse failures return null here instead of throwing, so callers must check for
                // null.
                return null;
            }
        }
        return facadeData;
    }

    /// <summary>
    /// Reads a wolf file using the JSON deserializer.
    /// </summary>
    /// <param name="wolfFilePath">Wolf filepath</param>
    /// <returns>The selected wolf file - WolfDataFacade object</returns>
    public static WolfDataFacade ReadWolf(string wolfFilePath)
    {
        WolfDataFacade wolf;

        // Deserialize using JSON...
        try
        {
            wolf = DeserializeFacadeDataUsingJSON(wolfFilePath);
        }
        catch (System.IO.FileNotFoundException)
        {
            wolf = null; // wolf not found. a new wolf will be created
        }
        catch (Exception )
        {
            //wasn't a wolf file, but now a wolf file will be created at this path..
            wolf = null;
        }
        // The path is overwritten with the path read from, so a later Persist writes back to the
        // same file.
        if (wolf != null) wolf.wolfFilePath = wolfFilePath;
        return wolf;
    }

    /// <summary>
    /// actualRead is ignored. This overload behaves the same as the one-argument ReadWolf.
    /// </summary>
    public static WolfDataFacade ReadWolf(string wolfFilePath, bool actualRead)
    {
        return ReadWolf(wolfFilePath);
    }
}
