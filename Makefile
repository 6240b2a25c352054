all: bin/Boeschung_RAL2012.dll bin/Civil3D.exe bin/ProxyDllTemplate.tpl

bin/Boeschung_RAL2012.dll: src/*.cs
	mkdir -p bin
	mcs -target:library -r:System.Windows.Forms -out:$@ src/*.cs

bin/Civil3D.exe: stubs/Civil3D.cs
	mkdir -p bin
	mcs -out:$@ $<

bin/ProxyDllTemplate.tpl: stubs/ProxyDllTemplate.tpl
	mkdir -p bin
	cp $< $@

test: all
	bash tests/run

.PHONY: all test
