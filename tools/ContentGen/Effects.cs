/*
 * Turns each entry of All into a MonoGame effect file holding GLSL shaders. Xnb wraps the bytes
 * that Mgfx builds. Mgfx parses the parameter strings with Parse and turns each distinct shader
 * body into a full program with Glsl. Uses decides which parameters and samplers a body touches.
 * Parameter order in Fx.Params fixes the parameter indices that the constant buffers, samplers and
 * parameter list all refer to, so the three must stay in step.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ContentGen
{
    /// <summary>
    /// Placeholder effects in MonoGame's OpenGL effect format (MGFX version 10, GLSL text), wrapped
    /// as .xnb files for ContentManager.Load&lt;Effect&gt;.
    /// </summary>
    static class Effects
    {
        /// <summary>
        /// One pass. Vertex null keeps the device's vertex shader (SpriteBatch's). Blend null keeps
        /// the device's blend state; "alpha" is premultiplied alpha, "add" additive.
        /// </summary>
        internal record Tech(string Name, string Vertex, string Fragment, string Blend = null);

        /// <summary>
        /// Params are written as in HLSL: "type Name : SEMANTIC = default", with type float, int,
        /// float4, float4x4 or texture. GLSL bodies name parameters, the varyings vFrontColor and
        /// vTexCoord0 and, in vertex bodies, the inputs POSITIONn, COLORn, TEXCOORDn, NORMALn.
        /// </summary>
        internal record Fx(string Name, string[] Params, params Tech[] Techs);

        /// <summary>
        /// Parse gives a texture class 3, type 5 and zero rows, so this parameter takes no uniform
        /// register and only becomes a sampler in the shaders that name it.
        /// </summary>
        const string Sprite = "texture Texture";

        /// <summary>
        /// Each Name becomes the output path plus ".xnb". Techniques with a null Vertex rely on the
        /// device's vertex shader to fill vFrontColor and vTexCoord0.
        /// </summary>
        internal static readonly Fx[] All =
        {
            new Fx(@"Tomahawk.Content\SpriteEffects\BlurEffect",
                new[] { Sprite, "float BlurScale", "float GrayLevel", "float SepiaLevel" },
                new Tech("Blur", null, @"
    vec2 uv = vTexCoord0.xy, d = vec2(BlurScale);
    vec4 c = (2.0 * texture2D(Texture, uv) + texture2D(Texture, uv + d) + texture2D(Texture, uv - d)
        + texture2D(Texture, uv + vec2(d.x, -d.y)) + texture2D(Texture, uv - vec2(d.x, -d.y))) / 6.0 * vFrontColor;
    c.rgb = mix(mix(c.rgb, vec3(Gray(c.rgb)), GrayLevel), Sepia(c.rgb), SepiaLevel);
    gl_FragColor = c;")),

            new Fx(@"Tomahawk.Content\SpriteEffects\ColorFilterEffect",
                new[] { Sprite, "int Filter", "float Contrast = 1", "float Brightness", "float FilterLevel = 1" },
                new Tech("ColorFilter", null, @"
    vec4 c = texture2D(Texture, vTexCoord0.xy) * vFrontColor;
    c.rgb = (c.rgb - 0.5 * c.a) * Contrast + (0.5 + Brightness) * c.a;
    vec3 f = Filter == 1.0 ? vec3(Gray(c.rgb)) : Filter == 2.0 ? Sepia(c.rgb) : c.rgb;
    gl_FragColor = vec4(mix(c.rgb, f, FilterLevel), c.a);")),

            new Fx(@"Tomahawk.Content\SpriteEffects\DesaturateEffect",
                new[] { Sprite, "float Saturation = 1" },
                new Tech("Desaturate", null, @"
    vec4 c = texture2D(Texture, vTexCoord0.xy) * vFrontColor;
    gl_FragColor = vec4(mix(vec3(Gray(c.rgb)), c.rgb, Saturation), c.a);")),

            new Fx(@"Tomahawk.Content\SpriteEffects\TextureOffsetEffect",
                new[] { Sprite, "float4 TextureOffset" },
                new Tech("TextureOffset", null, "gl_FragColor = texture2D(Texture, fract(vTexCoord0.xy + TextureOffset.xy)) * vFrontColor;")),

            new Fx(@"MelmeVan.Content\Materials\Scene",
                new[] { "texture SceneTexture : RENDERCOLORTARGET", "float Brightness", "float Contrast = 1" },
                new Tech("Scene", @"
    gl_Position = vec4(POSITION0.xy, 0.0, 1.0);
    vTexCoord0 = TEXCOORD0;", @"
    vec4 c = texture2D(SceneTexture, vTexCoord0.xy);
    gl_FragColor = vec4((c.rgb - 0.5) * Contrast + 0.5 + Brightness, 1.0);")),

            new Fx(@"MelmeVan.Content\Materials\Game",
                new[] { "float4x4 WorldViewProjection : WORLDVIEWPROJECTION", "texture DiffuseMap : DIFFUSEMAP",
                    "int TxSizeX = 1", "int TxSizeY = 1", "float4 SpriteUvs = 0, 0, 1, 1" },
                new Tech("Map_Material", @"
    vec2 size = max(vec2(TxSizeX, TxSizeY), 1.0);
    gl_Position = vec4(POSITION0.xy * (SpriteUvs.zw - SpriteUvs.xy) * size, POSITION0.z, 1.0) * WorldViewProjection;
    vec2 h = 0.5 / size;
    vTexCoord0.xy = mix(SpriteUvs.xy + h, SpriteUvs.zw - h, TEXCOORD0.xy);",
                    "gl_FragColor = texture2D(DiffuseMap, vTexCoord0.xy);", "alpha")),

            new Fx(@"Tomahawk.Content\Materials\HLSL\Particles",
                new[] { "float4x4 View : VIEW", "float4x4 Projection : PROJECTION", "float CurrentTime : TIME",
                    "float Duration = 1", "float DurationRandomness", "float4 Gravity", "float EndVelocity = 1",
                    "float4 MinColor = 1, 1, 1, 1", "float4 MaxColor = 1, 1, 1, 1", "float4 RotateSpeed",
                    "float4 StartSize = 1, 1", "float4 EndSize = 1, 1", "texture ColorTexture" },
                new Tech("Particles", @"
    float age = TEXCOORD0.x * (1.0 + COLOR0.x * DurationRandomness);
    float t = clamp(age / Duration, 0.0, 1.0), v = length(NORMAL0.xyz);
    vec3 p = POSITION1.xyz + Gravity.xyz * age * t;
    if (v > 0.0) p += NORMAL0.xyz / v * (v * t + v * (EndVelocity - 1.0) * t * t * 0.5) * Duration;
    gl_Position = vec4(p, 1.0) * View * Projection;
    float a = mix(RotateSpeed.x, RotateSpeed.y, COLOR0.w) * age;
    float s = mix(mix(StartSize.x, StartSize.y, COLOR0.y), mix(EndSize.x, EndSize.y, COLOR0.y), t);
    gl_Position.xy += mat2(cos(a), sin(a), -sin(a), cos(a)) * POSITION0.xy * s * 0.5 * vec2(Projection[0].x, Projection[1].y);
    vTexCoord0.xy = vec2(POSITION0.x + 1.0, 1.0 - POSITION0.y) * 0.5;
    vFrontColor = mix(MinColor, MaxColor, COLOR0.z) * t * (1.0 - t) * (1.0 - t) * 6.7;",
                    "gl_FragColor = texture2D(ColorTexture, vTexCoord0.xy) * vFrontColor;", "alpha")),

            new Fx(@"Tomahawk.Content\Materials\HLSL\LightningBolt",
                new[] { "float4x4 WorldViewProjection : WORLDVIEWPROJECTION" },
                new Tech("LightningBolt", @"
    gl_Position = POSITION0 * WorldViewProjection;
    vTexCoord0 = TEXCOORD0;
    vFrontColor = COLOR0;",
                    "gl_FragColor = vFrontColor * (1.0 - abs(vTexCoord0.y * 2.0 - 1.0));", "add")),
        };

        /// <summary>
        /// A parsed parameter: EffectParameterClass, EffectParameterType, rows, columns, defaults.
        /// Rows is also the number of vec4 registers it takes.
        /// </summary>
        record Param(string Name, int Class, int Type, int Rows, int Cols, string Semantic, float[] Data);

        static Param Parse(string text)
        {
            // Groups are type, name, optional semantic and optional default list. For example,
            // "float Contrast = 1" gives float, Contrast, an empty semantic and "1".
            Match m = Regex.Match(text, @"^(\w+) (\w+)(?: : (\w+))?(?: = (.+))?$");
            // The tuple is class, type, rows, cols. Any type not listed, such as texture, falls to
            // the last arm with no rows and no data.
            var (c, t, r, n) = m.Groups[1].Value switch
            {
                "float" => (0, 3, 1, 1),
                "int" => (0, 2, 1, 1),
                "float4" => (1, 3, 1, 4),
                "float4x4" => (2, 3, 4, 4),
                _ => (3, 5, 0, 0)
            };
            // The length is rows times cols: 1 for float or int, 4 for float4, 16 for float4x4, 0
            // for texture.
            float[] data = new float[r * n];
            // Splitting "0, 0, 1, 1" leaves leading spaces, which float.Parse's default number
            // style accepts.
            string[] init = m.Groups[4].Success ? m.Groups[4].Value.Split(',') : new string[0];
            for (int i = 0; i < data.Length; i++)
            {
                // Values beyond the given defaults become 0, except that a matrix gets 1 at
                // indices 0, 5, 10 and 15, which is identity. So "float4 StartSize = 1, 1" yields
                // [1, 1, 0, 0].
                data[i] = i < init.Length ? float.Parse(init[i], CultureInfo.InvariantCulture) : c == 2 && i % 5 == 0 ? 1 : 0;
            }
            return new Param(m.Groups[2].Value, c, t, r, n, m.Groups[3].Value, data);
        }

        static bool Uses(string body, string name)
        {
            // This is a whole-word match, so Contrast is not found inside a longer identifier.
            // Names come from \w+, so they add no regex syntax.
            return Regex.IsMatch(body, @"\b" + name + @"\b");
        }

        /// <summary>
        /// The effect as an .xnb: XNB header, one EffectReader, then the MGFX bytes.
        /// </summary>
        internal static byte[] Xnb(Fx fx)
        {
            byte[] mgfx = Mgfx(fx);
            var content = new MemoryStream();
            var w = new BinaryWriter(content);
            // Writes one type reader, then its assembly-qualified name, then its version 0.
            w.Write7BitEncodedInt(1);
            w.Write("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework");
            w.Write(0);
            // There are no shared resources. The object's reader index is 1 because these indices
            // start at 1.
            w.Write7BitEncodedInt(0);
            w.Write7BitEncodedInt(1);
            w.Write(mgfx.Length);
            w.Write(mgfx);
            var xnb = new MemoryStream();
            var x = new BinaryWriter(xnb);
            x.Write("XNBd"u8);
            x.Write((byte)5);
            x.Write((byte)0);
            // The total file size is the 10 header bytes (magic, version, flags, size) plus the
            // content.
            x.Write(10 + (int)content.Length);
            x.Write(content.ToArray());
            return xnb.ToArray();
        }

        /// <summary>
        /// The layout Effect.ReadEffect and Shader's constructor read. Each shader gets one constant
        /// buffer (vs_uniforms_vec4 / ps_uniforms_vec4) holding the parameters its body names, one
        /// vec4 register per scalar or vector and four per matrix.
        /// </summary>
        static byte[] Mgfx(Fx fx)
        {
            // Parsing happens once, and later code finds a parameter's index with IndexOf on this
            // same list.
            List<Param> ps = fx.Params.Select(Parse).ToList();
            var shaders = new List<(bool Vs, string Body)>();
            // Identical bodies of the same stage share one shader entry. A null body returns -1,
            // so the pass keeps the device's shader.
            int Index(bool vs, string body)
            {
                if (body != null && !shaders.Contains((vs, body)))
                {
                    shaders.Add((vs, body));
                }
                return body == null ? -1 : shaders.IndexOf((vs, body));
            }
            // ToList forces every Index call now, so shaders is complete before the buffers are
            // computed from it.
            var passes = fx.Techs.Select(t => (t, Vs: Index(true, t.Vertex), Fs: Index(false, t.Fragment))).ToList();
            // buffers[s] belongs to shaders[s]. It holds the non-texture parameters the body
            // names, in Params order.
            var buffers = shaders.Select(s => ps.Where(p => p.Rows > 0 && Uses(s.Body, p.Name)).ToList()).ToList();

            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            // Only non-empty buffers are counted and written. The running buffer counter at 221
            // skips the same shaders, so the indices line up.
            w.Write(buffers.Count(b => b.Count > 0));
            for (int s = 0; s < shaders.Count; s++)
            {
                if (buffers[s].Count == 0)
                {
                    continue;
                }
                // This name must equal the uniform array that Glsl declares for the same stage.
                w.Write((shaders[s].Vs ? "vs" : "ps") + "_uniforms_vec4");
                // The size is 16 bytes per register. Game's vertex buffer has 4 + 1 + 1 + 1 = 7
                // registers, which is 112 bytes.
                w.Write((short)(16 * buffers[s].Sum(p => p.Rows)));
                w.Write(buffers[s].Count);
                int offset = 0;
                foreach (Param p in buffers[s])
                {
                    // Each entry is the parameter's global index and its byte offset. For Game
                    // these offsets are 0, 64, 80 and 96.
                    w.Write(ps.IndexOf(p));
                    w.Write((ushort)offset);
                    offset += 16 * p.Rows;
                }
            }

            w.Write(shaders.Count);
            int buffer = 0;
            for (int s = 0; s < shaders.Count; s++)
            {
                (bool vs, string code) = shaders[s];
                // The samplers are the texture parameters this body names. A body that names none
                // writes a count of 0.
                List<Param> textures = ps.Where(p => p.Class == 3 && Uses(code, p.Name)).ToList();
                // Input names are taken from the vertex body, such as POSITION0. Only a single
                // trailing digit is recognised, and fragment shaders have no inputs.
                List<string> inputs = vs ? Regex.Matches(code, @"\b(POSITION|COLOR|TEXCOORD|NORMAL)\d\b").Select(m => m.Value).Distinct().ToList() : new List<string>();
                byte[] glsl = Encoding.ASCII.GetBytes(Glsl(vs, code, buffers[s], textures, inputs));
                w.Write(vs);
                w.Write(glsl.Length);
                w.Write(glsl);
                w.Write((byte)textures.Count);
                for (int i = 0; i < textures.Count; i++)
                {
                    // Both middle bytes carry the sampler's position i, so the first texture named
                    // gets slot 0.
                    w.Write(new byte[] { 0, (byte)i, (byte)i, 0 });
                    w.Write(textures[i].Name);
                    w.Write((byte)ps.IndexOf(textures[i]));
                }
                // Writes a count of 1 and the buffer index, or a count of 0 when the shader reads
                // no uniforms.
                w.Write(buffers[s].Count > 0 ? new byte[] { 1, (byte)buffer++ } : new byte[] { 0 });
                w.Write((byte)inputs.Count);
                foreach (string input in inputs)
                {
                    w.Write(input);
                    // The usage is the name's position in the list. "TEXCOORD0" drops its last
                    // character to give TEXCOORD, which is usage 2, with index digit 0.
                    w.Write((byte)"POSITION COLOR TEXCOORD NORMAL".Split(' ').ToList().IndexOf(input[..^1]));
                    w.Write((byte)(input[^1] - '0'));
                    w.Write((short)0);
                }
            }

            // Each parameter writes class, type, name and semantic (empty if none), then rows and
            // cols between zero counts, and then its default floats.
            w.Write(ps.Count);
            foreach (Param p in ps)
            {
                w.Write((byte)p.Class);
                w.Write((byte)p.Type);
                w.Write(p.Name);
                w.Write(p.Semantic);
                w.Write(0);
                w.Write((byte)p.Rows);
                w.Write((byte)p.Cols);
                w.Write(0);
                w.Write(0);
                foreach (float f in p.Data)
                {
                    w.Write(f);
                }
            }

            // Each technique has exactly one pass, named P0, that points at its vertex and
            // fragment shader indices.
            w.Write(passes.Count);
            foreach (var (t, vsIndex, fsIndex) in passes)
            {
                w.Write(t.Name);
                w.Write(0);
                w.Write(1);
                w.Write("P0");
                w.Write(0);
                w.Write(vsIndex);
                w.Write(fsIndex);
                w.Write(t.Blend != null);
                if (t.Blend != null)
                {
                    // Add, destination, source (One), factor, then the same for colour, write masks.
                    byte dest = (byte)(t.Blend == "add" ? 0 : 5);
                    // Any Blend other than "add" takes the "alpha" destination.
                    w.Write(new byte[] { 0, dest, 0, 255, 255, 255, 255, 0, dest, 0, 15, 15, 15, 15 });
                    // Writes an int with every bit set.
                    w.Write(-1);
                }
                // Marks two more state blocks as absent, so the pass writes no state for them.
                w.Write(false);
                w.Write(false);
            }

            // The effect key keys MonoGame's per-device effect cache, so it must differ per effect.
            uint key = 2166136261;
            // This is 32-bit FNV-1a over the body bytes, and uint multiplication wraps silently.
            // Two effects with identical bodies would get the same key.
            foreach (byte b in body.ToArray())
            {
                key = (key ^ b) * 16777619;
            }
            var mgfx = new MemoryStream();
            var x = new BinaryWriter(mgfx);
            x.Write("MGFX"u8);
            // Writes format version 10 and profile 0, matching the GLSL text inside, followed by
            // the key. The magic is repeated at the end.
            x.Write((byte)10);
            x.Write((byte)0);
            x.Write(key);
            x.Write(body.ToArray());
            x.Write("MGFX"u8);
            return mgfx.ToArray();
        }

        /// <summary>
        /// GLSL 1.10 as MojoShader writes it for MonoGame: uniforms in a vec4 array, and the
        /// posFixup lines that flip Y when drawing into a render target.
        /// </summary>
        static string Glsl(bool vs, string code, List<Param> buffer, List<Param> textures, List<string> inputs)
        {
            // Every shader declares both varyings, so a generated fragment shader links with
            // whatever vertex shader writes them.
            var s = new StringBuilder("varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n");
            string u = (vs ? "vs" : "ps") + "_uniforms_vec4";
            if (buffer.Count > 0)
            {
                // The array length is the total register count, for example 7 for Game's vertex
                // shader.
                s.Append($"uniform vec4 {u}[{buffer.Sum(p => p.Rows)}];\n");
            }
            int r = 0;
            foreach (Param p in buffer)
            {
                // A matrix becomes mat4 over four consecutive registers, a scalar takes .x and a
                // float4 takes the whole register. Because int parameters also read .x as float,
                // ColorFilter compares Filter with 1.0 and 2.0.
                s.Append($"#define {p.Name} " + (p.Class == 2 ? $"mat4({u}[{r}], {u}[{r + 1}], {u}[{r + 2}], {u}[{r + 3}])\n" : $"{u}[{r}]{(p.Class == 0 ? ".x" : "")}\n"));
                r += p.Rows;
            }
            if (vs)
            {
                // Each detected input becomes one vec4 attribute.
                s.Append("uniform vec4 posFixup;\n" + string.Concat(inputs.Select(i => $"attribute vec4 {i};\n")));
            }
            else
            {
                s.Append(string.Concat(textures.Select(t => $"uniform sampler2D {t.Name};\n")));
                // Every fragment body can call Gray, which uses the Rec. 601 luma weights, and
                // Sepia, which tints that gray.
                s.Append("float Gray(vec3 c) { return dot(c, vec3(0.299, 0.587, 0.114)); }\nvec3 Sepia(vec3 c) { return Gray(c) * vec3(1.0, 0.8, 0.6); }\n");
            }
            // The body is trimmed and indented as the first statement block of main. A vertex body
            // must set gl_Position, because the fixup lines run after it.
            s.Append("void main()\n{\n    " + code.Trim() + "\n");
            if (vs)
            {
                // Scales Y by posFixup.y and shifts xy by posFixup.zw times w. It then maps z from
                // 0..w to -w..w.
                s.Append("    gl_Position.y = gl_Position.y * posFixup.y;\n    gl_Position.xy += posFixup.zw * gl_Position.ww;\n    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n");
            }
            return s.Append("}\n").ToString();
        }
    }
}
