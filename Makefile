# Builds the stand-in for the Windows host (stubs/), the library and its tests, and runs the tests.
STUB = stubs/libuser32.so
RUN = LD_LIBRARY_PATH=$(CURDIR)/stubs xvfb-run -a

.PHONY: test
test: $(STUB)
	$(RUN) dotnet test tests/NorroRel.Windows.Forms.Tests.csproj

$(STUB): stubs/win32.c
	gcc -shared -fPIC -Wall -o $@ $<
	ln -sf libuser32.so stubs/libshell32.so
	ln -sf libuser32.so stubs/libKernel32.so
