# 'make test' builds the stand-in for the Windows host (stubs/), the library and its tests, and runs
# the tests; 'make example' builds the stand-in and the example program, and starts it.
STUB = stubs/libuser32.so
RUN = LD_LIBRARY_PATH=$(CURDIR)/stubs xvfb-run -a

.PHONY: test example
test: $(STUB)
	$(RUN) dotnet test tests/NorroRel.Windows.Forms.Tests.csproj

example: $(STUB)
	dotnet build example/NorroRel.Windows.Forms.Example.csproj
	$(RUN) mono example/bin/Debug/net48/NorroRel.Windows.Forms.Example.exe

$(STUB): stubs/win32.c
	gcc -shared -fPIC -Wall -o $@ $<
	ln -sf libuser32.so stubs/libshell32.so
