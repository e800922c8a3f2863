/*
 * Loads the skill rows from the xml bundle and groups them into skills keyed by code and level.
 * RefreshList must run before GetSkillDetail, because GetSkillDetail reads the dictionary that
 * RefreshList builds. Each new code-level pair creates a Skill from that row's header fields.
 * Every row, the first one included, then adds one SubSkill from its buff fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class SkillList : MonoBehaviour {

    public SkillContainer skills;
    private Dictionary<string, Skill> skillDict;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Returns the skill with the code at the level, or null.
    /// </summary>
    public Skill GetSkillDetail(string code, int level = 0){
        Skill skill;
        // The key joins code and level with a bar, just as RefreshList builds it: code "A" at
        // level 2 looks up "A|2". Before RefreshList has run, the dictionary is null and this call
        // throws.
        skillDict.TryGetValue(code + "|" + level, out skill);
        return skill;
    }

    /// <summary>
    /// Loads the bundle asset named skill and groups its rows by code and level.
    /// </summary>
    public void RefreshList(){
        
        XmlSerializer serial = new XmlSerializer(typeof(SkillContainer));
        string _xmlFile = BundlesReferences.LoadAssetOnBundle("xml", "skill").ToString();
        byte[] byteArray = Encoding.UTF8.GetBytes(_xmlFile);
        MemoryStream stream = new MemoryStream(byteArray);
        XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null });
        skills = serial.Deserialize(reader) as SkillContainer;
        stream.Close();

        skillDict = new Dictionary<string, Skill>();
        foreach(SkillData row in skills.skills){
            string key = row.code + "|" + row.level;
            Skill skill;
            // Header fields come only from the first row of a code-level pair. Later rows with the
            // same key only add sub-skills, so any differing header values in them are ignored.
            if(!skillDict.TryGetValue(key, out skill)){
                skill = new Skill();
                skill.code = row.code;
                skill.level = row.level;
                skill.name = row.nama;
                skill.icon = row.icon;
                skill.desc = row.desc;
                skill.target = row.target;
                skill.cooldown = row.cooldown;
                skill.type = row.type;
                skillDict.Add(key, skill);
            }
            Skill.SubSkill sub = new Skill.SubSkill();
            sub.code = row.buffcode;
            sub.point = row.point;
            sub.condition = row.condition;
            sub.condType = row.condType;
            sub.dur = row.duration;
            skill.subSkill.Add(sub);
        }
    }
}
