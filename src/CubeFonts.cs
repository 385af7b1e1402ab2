using UnityEngine;
using System.Collections.Generic;

public class CubeFonts : MonoBehaviour
{
    public struct CubeCharInfo
    {
        public Vector2[] cubes;
        public int width;
    }

    public static CubeFonts singleton = null;
    public Texture2D _FontImage;
    public Texture2D _FontImageNumbers;
    public Material _FontMaterial;
    Dictionary<char, CubeCharInfo> character2letter = new Dictionary<char, CubeCharInfo>();
    CubeCharInfo[] character2letter_numbers;

    ParticleSystem.Particle[] number_particles;
    ParticleSystem.Particle[] popup_particles;
    int popup_pick_index = 0;

    public Font f_old;
    public Material m_old;
    public Font f;
    public Material m;

    [ContextMenu("DUPA")]
    void Dupa()
    {
        TextMesh[] tms = (TextMesh[]) TextMesh.FindObjectsOfType(typeof(TextMesh));
        f.material.mainTexture.filterMode = FilterMode.Point;
        for(int i=0; i!=tms.Length; ++i)
            if(tms[i].font == f_old && tms[i].renderer.sharedMaterial == m_old)
            {
                tms[i].font = f;
                tms[i].renderer.sharedMaterial = m;
                tms[i].characterSize *= 9;
            }
    }

    void Awake()
    {
        singleton = this;

        number_particles = new ParticleSystem.Particle[150];
        popup_particles = new ParticleSystem.Particle[300];
        character2letter_numbers = new CubeCharInfo[10];

        for(int i=0; i!=number_particles.Length; ++i)
        {
            number_particles[i].lifetime = 100000000000;
            number_particles[i].angularVelocity = 0;
            number_particles[i].color = Color.white;
            number_particles[i].velocity = Vector3.zero;
        }

        for(int i=0; i!=popup_particles.Length; ++i)
        {
            popup_particles[i].lifetime = 100000000000;
            popup_particles[i].angularVelocity = 0;
            popup_particles[i].color = Color.white;
            popup_particles[i].velocity = Vector3.zero;
        }

        PrepareDictionary();

        _FontMaterial = new Material(_FontMaterial);
        _FontMaterial.renderQueue = 3999;
    }

    public void PrepareDictionary()
    {
        character2letter.Add('+', CubeCharacterInfo(_FontImage, 0, 4));
        character2letter.Add('1', CubeCharacterInfo(_FontImage, 4, 3));
        character2letter.Add('2', CubeCharacterInfo(_FontImage, 7, 6));
        character2letter.Add('3', CubeCharacterInfo(_FontImage, 13, 6));
        character2letter.Add('4', CubeCharacterInfo(_FontImage, 19, 6));
        character2letter.Add('5', CubeCharacterInfo(_FontImage, 25, 6));
        character2letter.Add('6', CubeCharacterInfo(_FontImage, 31, 6));
        character2letter.Add('7', CubeCharacterInfo(_FontImage, 37, 6));
        character2letter.Add('8', CubeCharacterInfo(_FontImage, 43, 6));
        character2letter.Add('9', CubeCharacterInfo(_FontImage, 49, 6));
        character2letter.Add('0', CubeCharacterInfo(_FontImage, 55, 6));
        character2letter.Add('A', CubeCharacterInfo(_FontImage, 61, 6));
        character2letter.Add('B', CubeCharacterInfo(_FontImage, 67, 6));
        character2letter.Add('C', CubeCharacterInfo(_FontImage, 73, 6));
        character2letter.Add('D', CubeCharacterInfo(_FontImage, 79, 6));
        character2letter.Add('E', CubeCharacterInfo(_FontImage, 85, 5));
        character2letter.Add('F', CubeCharacterInfo(_FontImage, 90, 5));
        character2letter.Add('G', CubeCharacterInfo(_FontImage, 95, 6));
        character2letter.Add('H', CubeCharacterInfo(_FontImage, 101, 6));
        character2letter.Add('I', CubeCharacterInfo(_FontImage, 107, 2));
        character2letter.Add('J', CubeCharacterInfo(_FontImage, 109, 6));
        character2letter.Add('K', CubeCharacterInfo(_FontImage, 115, 5));
        character2letter.Add('L', CubeCharacterInfo(_FontImage, 120, 5));
        character2letter.Add('M', CubeCharacterInfo(_FontImage, 125, 6));
        character2letter.Add('N', CubeCharacterInfo(_FontImage, 131, 6));
        character2letter.Add('O', CubeCharacterInfo(_FontImage, 137, 6));
        character2letter.Add('P', CubeCharacterInfo(_FontImage, 143, 6));
        character2letter.Add('Q', CubeCharacterInfo(_FontImage, 149, 6));
        character2letter.Add('R', CubeCharacterInfo(_FontImage, 155, 6));
        character2letter.Add('S', CubeCharacterInfo(_FontImage, 161, 6));
        character2letter.Add('T', CubeCharacterInfo(_FontImage, 167, 6));
        character2letter.Add('U', CubeCharacterInfo(_FontImage, 173, 6));
        character2letter.Add('V', CubeCharacterInfo(_FontImage, 179, 6));
        character2letter.Add('W', CubeCharacterInfo(_FontImage, 185, 8));
        character2letter.Add('X', CubeCharacterInfo(_FontImage, 193, 6));
        character2letter.Add('Y', CubeCharacterInfo(_FontImage, 199, 6));
        character2letter.Add('Z', CubeCharacterInfo(_FontImage, 205, 6));
        character2letter.Add('^', CubeCharacterInfo(_FontImage, 211, 6));
        character2letter.Add(' ', CubeCharacterInfo(_FontImage, 217, 5));

        character2letter_numbers[0] = CubeCharacterInfo(_FontImageNumbers, 0, 5);
        character2letter_numbers[1] = CubeCharacterInfo(_FontImageNumbers, 5, 5);
        character2letter_numbers[2] = CubeCharacterInfo(_FontImageNumbers, 10, 5);
        character2letter_numbers[3] = CubeCharacterInfo(_FontImageNumbers, 15, 5);
        character2letter_numbers[4] = CubeCharacterInfo(_FontImageNumbers, 20, 5);
        character2letter_numbers[5] = CubeCharacterInfo(_FontImageNumbers, 25, 5);
        character2letter_numbers[6] = CubeCharacterInfo(_FontImageNumbers, 30, 5);
        character2letter_numbers[7] = CubeCharacterInfo(_FontImageNumbers, 35, 5);
        character2letter_numbers[8] = CubeCharacterInfo(_FontImageNumbers, 40, 5);
        character2letter_numbers[9] = CubeCharacterInfo(_FontImageNumbers, 45, 5);
    }

    CubeCharInfo CubeCharacterInfo(Texture2D src, int offset, int width)
    {
        List<Vector2> cubes = new List<Vector2>();
        CubeCharInfo i = new CubeCharInfo();

        for(int y=0; y!=7; ++y)
           for(int x=0; x!=width; ++x)
           {
               if(src.GetPixel(x + offset, 7 - y).r > 0f) cubes.Add(new Vector2(x, y));
           }

        i.cubes = cubes.ToArray();
        i.width = width;

        return i;
    }

    public void Generate(string text, CubeText cube_text)
    {
        int current_width = 0;
        int text_width = 0;

        float size = cube_text._Size;

        ParticleSystem ps = cube_text.gameObject.GetComponent<ParticleSystem>();
        ps.renderer.material = _FontMaterial;

        for(int i=0; i!=text.Length; ++i)
        {
            if(character2letter.ContainsKey(text[i]))
            {
                CubeCharInfo cci = character2letter[text[i]];

                text_width += cci.width;
            }
        }

        text_width -= 2;

        List<ParticleSystem.Particle> particles = new List<ParticleSystem.Particle>();

        for(int i=0; i!=text.Length; ++i)
        {
            if(character2letter.ContainsKey(text[i]))
            {
                CubeCharInfo cci = character2letter[text[i]];

                for(int j=0; j!=cci.cubes.Length; ++j)
                {
                    Vector3 v = new Vector3(-(current_width + cci.cubes[j].x) * size, 0f, (cci.cubes[j].y-2) * size);
                    v.x += text_width * size * 0.5f;

                    ParticleSystem.Particle p = popup_particles[popup_pick_index];
                    p.position = v;
                    p.velocity = Vector3.zero;
                    p.size = size * 1f;

                    p.startLifetime = UnityEngine.Random.Range(cube_text._LifeMin, cube_text._LifeMax);
                    particles.Add(p);

                    popup_pick_index = (popup_pick_index + 1) % popup_particles.Length;
                }

                current_width += cci.width;
            }
        }

        ps.SetParticles(particles.ToArray(), particles.Count);
    }

    public void PrintNumber(int points, float size, ParticleSystem ps)
    {
        ps.renderer.material = _FontMaterial;

        int current_width = 0;
        int text_width = 0;

        text_width = character2letter_numbers[0].width * 7;
        text_width += (int)(character2letter_numbers[0].width * 0.5f);

        Vector3 v = Vector3.zero;
        int current_particle = 0;

        for(int i=0; i!=9; ++i)
        {
            int number = points % 10;
            points /= 10;

            CubeCharInfo cci = character2letter_numbers[number];

            for(int j=0; j!=cci.cubes.Length; ++j)
            {
                Vector2 cube = cci.cubes[j];

                v.x = -(current_width + cube.x) * size - text_width * size * 0.5f;
                v.z = (cube.y-2) * size;

                number_particles[current_particle].position = v;
                number_particles[current_particle].size = size * 1f;
                number_particles[current_particle].lifetime = 10000000000;
                number_particles[current_particle].startLifetime = 10000000000;

                current_particle++;
            }

            current_width -= cci.width;

            if(i == 2 || i == 5)
                current_width -= Mathf.RoundToInt((float)cci.width * 0.2f);
        }

        ps.SetParticles(number_particles, current_particle);
    }
}
