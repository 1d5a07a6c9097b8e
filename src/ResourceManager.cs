using UnityEngine;

/// <summary>
/// ResourceManager에서 쓰는 리소스 타입
/// </summary>
public class ResourceType
{
    public const string character = "character";
}

public partial class ResourceManager : MonoSingleton<ResourceManager>
{
    private const int _MaxCachedCount = 30;           // 캐슁에 저장할 최대 리소스의 갯수
    private const int _MaxCharacterCount = 20;        // 캐릭터가 저장될 최대 리소스의 갯수

    private System.Collections.Generic.Dictionary<string, Object> _cachedResources = new System.Collections.Generic.Dictionary<string, Object>();
    private System.Collections.Generic.Dictionary<string, Object> _character_objs = new System.Collections.Generic.Dictionary<string, Object>();

    protected override void Initialize()
    {
    }

    // 리소스 로드
    public Object Load(string path, bool isCaching = false)
    {
        return this.Load<Object>(path, isCaching);
    }

    // 리소스 추가
    public void AddResource(string type, string name, bool isCaching, Object loadedResource)
    {
        if (isCaching)
        {
            if (type == ResourceType.character)
            {
                if (!_character_objs.ContainsKey(name))
                    _character_objs.Add(name, loadedResource);
            }

            //그밖의 캐쉬
            else
            {
                if (_cachedResources.Count > _MaxCachedCount)
                {
                    _cachedResources.Clear();
                }
                _cachedResources.Add(type + "|" + name, loadedResource);
            }
        }
    }

    /// <summary>
    /// 로드된 모든 리소스 제거(캐쉬에 저장된 것도 포함)
    /// </summary>
    public void Cleanse()
    {
        _cachedResources.Clear();
        _character_objs.Clear();
    }
}
