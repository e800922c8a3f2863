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
    /// Returns null for an empty or unknown code. A missing level falls back to the highest level
    /// below it, then to the lowest level there is. Loads the list on first use.
    /// </summary>
    public Skill GetSkillDetail(string code, int level = 0){
        if(string.IsNullOrEmpty(code)){
            return null;
        }
        if(skillDict == null){
            RefreshList();
        }
        Skill below = null;
        Skill lowest = null;
        foreach(Skill s in skillDict.Values){
            if(s.code != code){
                continue;
            }
            if(s.level == level){
                return s;
            }
            if(s.level < level && (below == null || s.level > below.level)){
                below = s;
            }
            if(lowest == null || s.level < lowest.level){
                lowest = s;
            }
        }
        return below != null ? below : lowest;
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
